/*
 * A RuntimeResource whose release hook is empty, so releasing it runs no cleanup of its own.
 */
using UnityEngine;


namespace Resource_Impl
{
	public sealed class PersistentRuntimeResource<T> : RuntimeResource<T>
		where T : UnityEngine.Object
	{
		public PersistentRuntimeResource(T value) : base(value)
		{
		}
		
		protected override void _HandleRelease()
		{
		}
	}
}
