/*
 * Argument type with no data; Empty is one shared instance.
 */
namespace PrineFen.Foundation
{
    public class StateArgs
    {
        public StateArgs() { }

        public static readonly StateArgs Empty = new StateArgs();
    }
}
