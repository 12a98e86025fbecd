using System;

namespace Logic
{
	/// <summary>
	/// Marks a protocol model class for Logic.PropertyBinder. A subclass of another data model
	/// carries its discriminator, which picks the subclass when a reply is read.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public class DataModelAttribute : Attribute
	{
		/// <summary>
		/// Item kinds, valued as the item type ids and the ProtoInclude numbers of ItemProtocolModel.
		/// </summary>
		public enum ModelType
		{
			STUDIO_ITEM = 3,
			MEDKIT = 4,
			PRESENT = 5,
			PET = 6,
			QUEST_ITEM = 9,
		}

		public DataModelAttribute()
		{
		}

		public DataModelAttribute(int discriminator)
		{
			this.discriminator = discriminator;
		}

		public DataModelAttribute(ModelType type) : this((int)type)
		{
		}

		public string Name { get; set; }

		public int discriminator;

		/// <summary>
		/// An inline model is written and read as a bare array of its values in member order.
		/// </summary>
		public bool inline;
	}
}
