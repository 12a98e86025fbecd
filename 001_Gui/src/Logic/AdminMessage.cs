/*
 * Turns an administrator mail record into display text by choosing one of two localized templates,
 * depending on whether a subject was supplied. It offers no item list and no images.
 */
using System.Collections.Generic;
using Common;
using Logic.ProtocolModels;

namespace Logic
{
    public class AdminMessage : AbstractData, IMailBuilder
    {
        [PropertyBinderAttribute] public string tit;
        [PropertyBinderAttribute] public string msg;

        public string buildMsg()
        {
            string text;
            // A null or empty subject uses the template that takes only the body, so no blank
            // subject slot is rendered.
            if (string.IsNullOrEmpty(tit))
            {
                text = TextManager.Singleton.ParseAndFormat("MAIL_ADMIN_MSG_WITHOUT_SUBJ", msg);
            }
            else
            {
                text = TextManager.Singleton.ParseAndFormat("MAIL_ADMIN_MSG_WITH_SUBJ", tit, msg);
            }
            return text;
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
