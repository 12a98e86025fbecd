/*
 * Fetches and caches the stem-cell jar list. requestStemCells sends "scf.list" and sets
 * GameData.waitingStemCellsData, which blocks further requests until a reply or failure clears it.
 * All four subcommands share _handleList, since each reply is parsed as a full jar list. A failure
 * unlocks the genetics form, shows a warning and clears the waiting flag.
 */
using UnityEngine;

using Network;

using ProtoModels = Logic.ProtocolModels;

namespace Logic
{
    public class StemCellsHandler : AbstractHandler
    {
        public const string CELLS_LIST = "list";
        public const string CELLS_COLLECT = "coll";
        public const string CELLS_ACCELERATE = "acc";
        public const string CELLS_SLOT_BUY = "sbuy";

        public StemCellsHandler( NetworkClient client ) : base( client )
        {
            _registerHandler( CELLS_LIST, _handleList );
            _registerHandler( CELLS_COLLECT, _handleList );
            _registerHandler( CELLS_ACCELERATE, _handleList );
            _registerHandler( CELLS_SLOT_BUY, _handleList );

            _registerFailHandler( CELLS_LIST, _handleFail );
            _registerFailHandler( CELLS_COLLECT, _handleFail );
            _registerFailHandler( CELLS_ACCELERATE, _handleFail );
            _registerFailHandler( CELLS_SLOT_BUY, _handleFail);
        }

        /// <summary>
        /// Requires the hero to meet the genetics level and no request to be pending. Beyond that
        /// it sends when forced, or when sc differs from the cached jar count and server time has
        /// passed ft. ft is multiplied by 1000 to match serverTimeU: with ft 1000 the query goes
        /// out only once serverTimeU exceeds 1000000.
        /// </summary>
        public static void requestStemCells(HeroData hero, int nowInSeconds, bool force)
        {
            if (hero.lvl >= HeroData.GENETIC_REQUIRED_LEVEL && !GameData.waitingStemCellsData)
            {
                if (force || 
                    (GameData.stemCellsData.sc != GameData.stemCellsData.jarsProtoList.Count
                    && GameCore.LogicSession.serverTimeU > GameData.stemCellsData.ft * 1000d))
                {
                    GameData.waitingStemCellsData = true;
                    GameCore.NetworkClient.SendQuery("scf.list");
                }
            }
        }

        private void _handleFail( NetworkEventResponse evt, string msg, eErrors code )
        {
            Gui.GeneticsForm form = Gui.GeneticsForm.Get();
            if(form != null)
            {
                form.LockGUI(false);
            }
            Gui.MessageForm.Warning(Common.Strings.GetErrorTag(code));
            GameData.waitingStemCellsData = false;
        }

        private void _handleList(NetworkEventResponse evt)
        {
            ProtoModels.StemCellJarsListResponseProtocolModel model
                = evt.GetModel<ProtoModels.StemCellJarsListResponseProtocolModel>();
            if (model != null)
            {
                GameData.stemCellsData.parse(model, false);

                // The jar list is cleared and rebuilt from the reply's entries, looking each one
                // up with getStemJar. A missing list leaves it empty.
                GameData.stemCellsData.jarsProtoList.Clear();
                if (model.list != null)
                {
                    for (int i = 0; i < model.list.Count; i++)
                    {
                        GameData.stemCellsData.jarsProtoList.Add(GameData.getStemJar(model.list[i]));
                    }
                }

                // Observers are notified only after the list is rebuilt, and the waiting flag is
                // cleared afterwards so a new request becomes possible.
                GameData.stemCellsData.notify();
                GameData.waitingStemCellsData = false;
            }
        }
    }
}
