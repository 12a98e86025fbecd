/*
 * Factory delegate that creates an AbstractData from a type name string.
 */
namespace Logic
{
	public delegate AbstractData createProtoDataFunc( string typeName);
}
