/*
 * Carries one group message: the author id, message id, parent id, creation time and text, with an
 * optional name, class, level and comment count.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel, ProtoContract]
    public sealed class GroupMessageProtocolModel : AbstractData
    {
        /// <summary>
        /// The name, class and level are nullable, so a message can be sent with only authorId, and
        /// these three are left null.
        /// </summary>
        [DataModelProperty(1, "n", true, false, false, false), ProtoMember(1)]
        public string nameForClient;
        [DataModelProperty(2, "c", true, false, false, false), ProtoMember(2)]
        public int? classId;
        [ProtoMember(3), DataModelProperty(3, "l", true, false, false, false)]
        public int? level;
        [DataModelProperty(4, "hid", false, false, false, false), ProtoMember(4)]
        public int authorId;
        [ProtoMember(5), DataModelProperty(5, "mid", false, false, false, false)]
        public int messageId;
        [DataModelProperty(6, "pid", false, false, false, false), ProtoMember(6)]
        public int parentId;
        [DataModelProperty(7, "tm", false, false, false, false), ProtoMember(7)]
        public long createTime;
        [DataModelProperty(8, "msg", false, false, false, false), ProtoMember(8)]
        public string message;
        /// <summary>
        /// commentsCount is nullable, so a count that is not sent is null, which differs from zero
        /// comments.
        /// </summary>
        [ProtoMember(9), DataModelProperty(9, "cm", true, false, false, false)]
        public int? commentsCount;

        public override string ToString()
        {
            // nameForClient and message are quoted in the output, and either prints as '' when
            // null.
            return ("GroupMessageProtocolModel{nameForClient='" + this.nameForClient + '\'' + ", classId=" + this.classId + ", level=" + this.level + ", authorId=" + this.authorId + ", messageId=" + this.messageId + ", parentId=" + this.parentId + ", createTime=" + this.createTime + ", message='" + this.message + '\'' + ", commentsCount=" + this.commentsCount + '}');
        }
    }
}
