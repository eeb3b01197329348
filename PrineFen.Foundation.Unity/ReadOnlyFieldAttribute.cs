/*
 * Unity property attribute that carries an optional display name; the parameterless constructor
 * leaves it null.
 */
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	public class ReadOnlyFieldAttribute : PropertyAttribute
	{
		public readonly string DisplayName;

		public ReadOnlyFieldAttribute() { }

		public ReadOnlyFieldAttribute(string displayName)
		{
			DisplayName = displayName;
		}
	}
}
