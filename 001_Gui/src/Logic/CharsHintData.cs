/*
 * Describes one source of a character stat bonus, copied from a protocol model. type says what
 * kind of thing id refers to, and count is its contribution. typeName and name turn the id into
 * localized display text, looking up item, stim or collection prototypes where the type needs one.
 */
namespace Logic
{
    using Common;

    public class CharsHintData : AbstractData
    {
        public const int TYPE_ABILITY = 1;
        public const int TYPE_ITEM = 2;
        public const int TYPE_BUFF = 3;
        public const int TYPE_TOXIC = 4;
        public const int TYPE_COLLECTION = 5;
        public const int TYPE_CAR = 6;
        public const int TYPE_EVENT_TITLE = 7;
        public const int TYPE_CAPTURED_REG = 8;

        [PropertyBinder]
        public int id;

        [PropertyBinder]
        public int type;

        [PropertyBinder]
        public int count;

        public CharsHintData(Logic.ProtocolModels.CharacterHintProtocolModel data)
        {
            this.id = data.id;
            this.type = data.hintType;
            this.count = data.count;
        }

        public string typeName()
        {
            // Only ability hints and buff hints backed by a StimProto get a gray label. Buffs
            // choose legal or illegal text by the stim's flag.
            switch (this.type)
            {
                case TYPE_BUFF:
                    StimProto sp = GameData.getItemProto(this.id) as StimProto;
                    if (sp != null)
                    {
                        string typeTag = sp.legal ? "HINT_CHAR_STIM_LEGAL" : "HINT_CHAR_STIM_ILLEGAL";
                        return Gui.FormattedText.getColored(TextManager.Singleton.GetText(typeTag), HintHelper.GRAY_COLOR);
                    }
                    // A buff id that does not resolve to a stim falls through to the empty result.
                    break;
                case TYPE_ABILITY:
                    return Gui.FormattedText.getColored(TextManager.Singleton.GetText("HINT_CHAR_ABILITY"), HintHelper.GRAY_COLOR);
            }
            return string.Empty;
        } // typeName

        public string name()
        {
            // Ability, item, buff and collection names come from the id, while car, event title,
            // captured region and intoxication hints each use one fixed label for their type. A
            // missing prototype or an unlisted type yields an empty string.
            switch (this.type)
            {
                case TYPE_ABILITY:
                    return TextManager.Singleton.GetText(AbilityProto.getAbilityTagName(this.id));
                case TYPE_ITEM:
                    ItemProto ip = GameData.getItemProto(this.id);
                    return ip != null ? TextManager.Singleton.GetText(ip.name) : string.Empty;
                case TYPE_BUFF:
                    StimProto sp = GameData.getItemProto(this.id) as StimProto;
                    return sp != null ? TextManager.Singleton.GetText(sp.name) : string.Empty;
                case TYPE_COLLECTION:
                    CollectionPrototype cp = GameData.getCollection(this.id);
                    // The collection's own name is wrapped in the COLLECTIONS_NAME format.
                    return cp != null ? TextManager.Singleton.ParseAndFormat("COLLECTIONS_NAME", TextManager.Singleton.GetText(cp.name)) : string.Empty;
                case TYPE_CAR:
                    return TextManager.Singleton.GetText("CARS_CHARACHER_HINT_NAME");
                case TYPE_EVENT_TITLE:
                    return TextManager.Singleton.GetText("PVP_EVENT_TITLE");
                case TYPE_CAPTURED_REG:
                    return TextManager.Singleton.GetText("REG_CAPTURE");
                case TYPE_TOXIC:
                    return TextManager.Singleton.GetText("LABEL_INTOXICATION");
            }
            return string.Empty;
        } // name
    }
}
