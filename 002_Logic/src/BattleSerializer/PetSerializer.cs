namespace BattleSerializer
{
    /// <summary>
    /// A pet unit: the item prototype it comes from and its animation resource.
    /// </summary>
    public class PetSerializer : UnitSerializer
    {
        int protoId;
        string resId;

        public PetSerializer() : base(SerializeHelper.TYPE_PET)
        {
        }

        public override void writeExternal(ObjectOutput outObj)
        {
            base.writeExternal(outObj);
            outObj.writeInt(protoId);
            SerializeUtil.writeStringAsByteArray(resId, outObj);
        }

        public override void readExternal(ObjectInput inObj)
        {
            base.readExternal(inObj);
            protoId = inObj.readInt();
            resId = SerializeUtil.readByteArrayAsString(inObj);
        }

        public int ProtoId { get { return protoId; } set { protoId = value; } }
        public string ResId { get { return resId; } set { resId = value; } }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (this == obj)
                return true;
            PetSerializer o = obj as PetSerializer;
            // A null string is written as an empty one, so the two are taken as equal.
            return o != null && id == o.id && (name ?? "") == (o.name ?? "") && hp == o.hp && protoId == o.protoId && (resId ?? "") == (o.resId ?? "");
        }
    }
}
