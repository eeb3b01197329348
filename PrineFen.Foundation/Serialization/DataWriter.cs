/*
 * Declares no members; being abstract, it only serves as a base type.
 */
namespace PrineFen.Foundation.Serialization
{
	abstract class DataWriter
	{
	}
}
