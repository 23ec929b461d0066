using System.Collections;


namespace GrapeCity.ActiveReports.Configuration
{
    ///<summary>
    ///Represents a collection of <see cref="ToolboxItemConfig"/> objects.
    ///</summary>
    public sealed class ToolboxItemConfigCollection : ReadOnlyCollectionBase
    {
        ///<param name="items">Array of <see cref="ToolboxItemConfig"/> objects that will be added to the collection.</param>
        public ToolboxItemConfigCollection(ToolboxItemConfig[] items)
        {
            // A null array throws. The collection copies the items, so later changes to the array
            // do not affect it.
            foreach (ToolboxItemConfig item in items)
            {
                this.InnerList.Add(item);
            }
        }

        ///<param name="index">Position of a <see cref="ToolboxItemConfig"/> object to return.</param>
        public ToolboxItemConfig this[int index]
        {
            get
            {
                return (ToolboxItemConfig)InnerList[index];
            }
        }
    }
}
