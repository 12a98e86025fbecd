using Logic.Group;

namespace Logic
{
    //информация о группах при объявлении войны
    public class WarDeclareInfo : AbstractData
    {
        [PropertyBinder]
        public float dl;//срок действия данных
        [PropertyBinder]
        public int bn;//группа владельца банка группе которой объявлена война

        [PropertyBinder]
        public GroupWarInfoData at = new GroupWarInfoData();
        [PropertyBinder]
        public GroupWarInfoData df = new GroupWarInfoData();
    }
}
