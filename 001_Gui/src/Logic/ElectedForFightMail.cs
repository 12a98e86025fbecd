/*
 * Builds a notice from one bound id, passed as a positional template argument; the explicitly cast
 * null resolver selects the ParseAndFormat overload that takes a resolver.
 */
using Common;
using Logic.ProtocolModels;
using System.Collections.Generic;

namespace Logic
{
	public class ElectedForFightMail : AbstractData, IMailBuilder
	{
        [PropertyBinderAttribute] public int id;
        
        public ElectedForFightMail()
        {
        }

        public string buildMsg()
        {
            return TextManager.Singleton.ParseAndFormat("TEXTID_TOTALIZATOR_MAIL_TEXT_5",
                (ContextKeyResolver)null, id);
        }

        public List<ItemProtocolModel> getItems()
        {
            return null;
        }

        public bool hasImages()
        {
            return false;
        }
    }
}
