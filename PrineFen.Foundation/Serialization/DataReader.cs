/*
 * Helpers for subclasses that build a node tree: each creates a class, array or value node and,
 * when context isn't null, appends it to context.ChildNodes before returning it. A null context
 * yields an unattached node.
 */
using System;

namespace PrineFen.Foundation.Serialization
{
    abstract class DataReader
    {
		protected IDataNode CreateClass( String name, IDataNode context )
		{
			DataClass temp = new DataClass( name );
			if (context != null)
				context.ChildNodes.Add( temp );
			return temp;
		}

		protected IDataNode CreateArray( String name, IDataNode context )
		{
			DataArray temp = new DataArray( name );
			if (context != null)
				context.ChildNodes.Add( temp );
			return temp;
		}

		protected IDataNode CreateValue( String name, String content, TypeCode type, IDataNode context )
		{
			DataValue temp = new DataValue( name, content, type );
			if (context != null)
				context.ChildNodes.Add( temp );
			return temp;
		}
    }
}
