/*
 * Pairs a member name with its GenericGetter from fastJSON.Reflection.
 */
using Reflection = fastJSON.Reflection;


namespace fastJSON
{
	internal struct Getters
	{
		public string Name;
		public Reflection.GenericGetter Getter;
	}
}
