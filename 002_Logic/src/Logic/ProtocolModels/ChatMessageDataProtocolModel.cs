/*
 * One chat message with every field optional: id, sender name and id, text, send time, and flags
 * for public, warning and notification messages. It also holds a warning code, recipient id and
 * name, an upTo value, and user room, battle and room ids. Nullable types let an unset field stay
 * null instead of taking a default value. Protobuf numbers run from 1 to 8 and then 10 to 16, with
 * 9 unused, and each one matches its DataModelProperty index.
 */
using ProtoBuf;
using System.Text;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ChatMessageDataProtocolModel : AbstractData
    {
        [DataModelProperty(1, "x", true)]
        [ProtoMember(1)]
        public int? messageId;
        [DataModelProperty(2, "n", true)]
        [ProtoMember(2)]
        public string sender;
        [DataModelProperty(3, "m", true)]
        [ProtoMember(3)]
        public string message;
        [DataModelProperty(4, "i", true)]
        [ProtoMember(4)]
        public int? senderId;
        [DataModelProperty(5, "t", true)]
        [ProtoMember(5)]
        public int? sent;
        /// <summary>
        /// Like userRoomId, this field's attribute carries extra arguments ending in a text value,
        /// here "true". The field itself still starts out null.
        /// </summary>
        [DataModelProperty(6, "p", true, false, false, false, "true")]
        [ProtoMember(6)]
        public bool? publicMessage;
        [DataModelProperty(7, "w", true)]
        [ProtoMember(7)]
        public bool? warningMessage;
        [DataModelProperty(8, "c", true)]
        [ProtoMember(8)]
        public int? warningCode;
        /// <summary>
        /// The numbers jump from 8 to 10 here. Keep every existing number unchanged, because
        /// protobuf identifies fields by number rather than by name.
        /// </summary>
        [DataModelProperty(10, "i2", true)]
        [ProtoMember(10)]
        public int? toId;
        [DataModelProperty(11, "n2", true)]
        [ProtoMember(11)]
        public string toName;
        [DataModelProperty(12, "upto", true)]
        [ProtoMember(12)]
        public int? upTo;
        /// <summary>
        /// This attribute ends with the text "-1" after the nullable flag, which sets it apart from
        /// most fields in this message.
        /// </summary>
        [DataModelProperty(13, "ur", true, false, false, false, "-1")]
        [ProtoMember(13)]
        public int? userRoomId;
        [DataModelProperty(14, "bid", true)]
        [ProtoMember(14)]
        public int? battleId;
        [DataModelProperty(15, "note", true)]
        [ProtoMember(15)]
        public bool? notification;
        [DataModelProperty(16, "room", true)]
        [ProtoMember(16)]
        public int? roomId;

        public ChatMessageDataProtocolModel()
        {
        }

        public override string ToString()
        {
            // A null string prints as '' and a null number or flag prints nothing, so sender=''
            // can mean either null or empty. Bool? values that are set print True or False.
            return new StringBuilder()
                .Append("ChatMessageDataProtocolModel{messageId=")
                .Append(messageId)
                .Append(", sender='")
                .Append(sender)
                .Append('\'')
                .Append(", message='")
                .Append(message)
                .Append('\'')
                .Append(", senderId=")
                .Append(senderId)
                .Append(", sent=")
                .Append(sent)
                .Append(", publicMessage=")
                .Append(publicMessage)
                .Append(", warningMessage=")
                .Append(warningMessage)
                .Append(", warningCode=")
                .Append(warningCode)
                .Append(", toId=")
                .Append(toId)
                .Append(", toName='")
                .Append(toName)
                .Append('\'')
                .Append(", upTo=")
                .Append(upTo)
                .Append(", userRoomId=")
                .Append(userRoomId)
                .Append(", battleId=")
                .Append(battleId)
                .Append(", notification=")
                .Append(notification)
                .Append(", roomId=")
                .Append(roomId)
                .Append('}').ToString();
        }
    }
}
