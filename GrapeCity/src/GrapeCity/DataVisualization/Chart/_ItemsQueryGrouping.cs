/*
 * Models one node of a grouping tree: a key value, a link to its parent grouping, a list of child
 * groupings and a field definition, on top of a data model built from the data slices. The
 * constructor sets every field, so a new node is complete.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ItemsQueryGrouping : _DataModel, IQueryGrouping
    {	
		DataValueType key_private;
		public GrapeCity.DataVisualization.Options.DataValueType key 
		{
			get			
			{ 
				return key_private; 
			}			
			set			
			{
				key_private = value;
			}		
		}
		
		object item_private;
		public object item 
		{
			get			
			{ 
				return item_private; 
			}			
			set			
			{
				// The check compares references, so assigning the same object again changes
				// nothing. The result is the same as a plain assignment.
				if(item_private != value) 				
				{
					item_private = value;
				}		
			}		
		}
		
		List<IQueryGrouping> children_private;
		public List<IQueryGrouping> children 
		{
			get			
			{ 
				return children_private; 
			}			
			set			
			{
				if(children_private != value) 				
				{
					children_private = value;
				}		
			}		
		}
		
		IQueryGrouping parent_private;
		public IQueryGrouping parent 
		{
			get			
			{ 
				return parent_private; 
			}			
			set			
			{
				if(parent_private != value) 				
				{
					parent_private = value;
				}		
			}		
		}
		
		IDataFieldDefinition definition_private;
		public IDataFieldDefinition definition 
		{
			get			
			{ 
				return definition_private; 
			}			
			set			
			{
				if(definition_private != value) 				
				{
					definition_private = value;
				}		
			}		
		}
		 
        public _ItemsQueryGrouping(DataValueType key, IDataSlices dataSlices, IQueryGrouping parent, IDataFieldDefinition definition) : base(dataSlices)
        {
            this.key = key;
            this.parent = parent;
            // Children start as an empty list rather than null, so callers can add to it directly.
            this.children = new List<IQueryGrouping>();
            // Each node gets its own distinct object as its item until another is assigned.
            this.item = new object();
            this.definition = definition;
        }
    }
}
