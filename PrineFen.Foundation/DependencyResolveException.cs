/*
 * Exception for a failed dependency resolution that keeps the requested type in a public field and
 * builds its message from that type's short name.
 */
using System;

namespace PrineFen.Foundation
{
    public class DependencyResolveException : Exception
    {
        public readonly Type DependencyType;

        public DependencyResolveException( Type dependencyType ) : base( GetErrorMessage( dependencyType ) )
        {
            this.DependencyType = dependencyType;
        }

        public DependencyResolveException( Type dependencyType, Exception innerException )
            : base( GetErrorMessage( dependencyType ), innerException )
        {
            DependencyType = dependencyType;
        }

        private static String GetErrorMessage( Type dependencyType )
        {
            // Uses Type.Name, without the namespace; a null type throws NullReferenceException
            // here, before the base constructor runs.
            return string.Format( "Failed to resolve dependency of type '{0}'", dependencyType.Name );
        }
    }
}
