/*
 * Holds one tactic slot: its position, action type, action id and a condition array. In that
 * array, condition ids sit at even indices and AND or OR links sit at the odd indices between
 * them. Helpers map a 1-based condition position to these indices, copy and compare slots, and
 * after edits notify this object and GameData.tactic.
 */
using Logic.ProtocolModels;

namespace Logic
{
    public class TacticData : AbstractData
    {
        [PropertyBinder]
        public int pos;

        [PropertyBinder]
        public int type;

        [PropertyBinder]
        public int act;

        [PropertyBinder]
        public short[] cond;

        public TacticData()
        {
            
        }

        /// <summary>
        /// Action type codes stored in type; clear and TacticConditionData use 0 for an empty slot.
        /// </summary>
        public static int TYPE_ABILITY = 1;
        public static int TYPE_WEAPON = 2;
        public static int TYPE_PET = 3;
        public static int TYPE_HIT = 4;

        public static short OR = -2;
        public static short AND = -1;

        public TacticData copy()
        {
            TacticData result = new TacticData();
            
            result.pos = this.pos;
            result.type = this.type;
            result.act = this.act;
            // A new array keeps the copy independent of later edits to this slot's conditions.
            result.cond = new short[this.cond.Length];

            for(int i = 0; i < this.cond.Length; i++)
            {
                result.cond[i] = this.cond[i];
            }

            return result;
        }

        public void setCondition(int position, short conditionId, bool isNotify)
        {
            // Position 1 maps to index 0, 2 to index 2, and 3 to index 4. For any position past
            // the first, a link before it that holds neither AND nor OR is set to OR.
            int pos = (position - 1)*2;

            if(pos > 0 && this.cond[pos - 1] != AND && this.cond[pos - 1] != OR)
            {
                this.cond[pos - 1] = OR;                
            }
            
            this.cond[pos] = conditionId;

            if(isNotify)
            {
                this.notify();
                GameData.tactic.notify();
            }
        }
        
        public short getCondition(int position)
        {
            int index = (position - 1)*2;
            
            if(index >= 0 && index < this.cond.Length)
            {
                return this.cond[(position - 1)*2];
            }

			return 0;
        }

        public void clearConnection(int position)
        {
            int pos = (position - 1)*2;
            // Keeps only the entries before the link that precedes this position. For example,
            // position 3 gives index 4 and a new length of 3, which drops the link at index 3 and
            // everything after it.
            short[] cond = new short[pos - 1];

            for(int i = 0; i < cond.Length; i++)
            {
                cond[i] = this.cond[i];
            }

            this.cond = cond;

            GameData.tactic.notify();
        }

        public void setLogicConnection(int position, bool value)
        {
            // The link after condition position n sits at index 2n-1; for example, position 1 uses
            // index 1.
            int pos = (position - 1)*2 + 1;

            if(value)
            {
                this.cond[pos] = AND;
            }
            else
            {
                this.cond[pos] = OR;
            }
            
            GameData.tactic.notify();
        }

        public bool getLogicConnection(int position)
        {
            int pos = (position - 1)*2 + 1;
            short connection = this.cond[pos];

            if (connection == AND)
            {
                return true;
            }

            return false;
        }
        
        public void clear()
        {
            this.type = 0;
            this.act = 0;
            this.cond = null;

            this.notify();
            GameData.tactic.notify();
        }

        public bool compare(TacticData savedTactic){
            if(this.act != savedTactic.act || this.type != savedTactic.type || this.cond.Length != savedTactic.cond.Length)
            {
                return false;
            }
            
            for(int i = 0; i < this.cond.Length; i++)
            {
                if(this.cond[i] != savedTactic.cond[i])
                {
                    return false;
                }
            }
            
            return true;
        }

        public int conditonsCount
        {
            get
            {
                // A length of 2n-1 holds n conditions and n-1 links, so 5 entries give 3.
                return (this.cond.Length + 1)/2;
            }
        }
        

    }
}
