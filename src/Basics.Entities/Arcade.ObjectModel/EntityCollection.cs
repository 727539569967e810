/*
 * A List<T> with no added behaviour; the constructors that take items copy them into the new list,
 * so later changes to the source list do not show here.
 */
using System.Collections.Generic;

namespace Arcade.ObjectModel
{
    public class EntityCollection<T> : List<T>
    {
        public EntityCollection()
        {
        }

        public EntityCollection(IEnumerable<T> items) : base(items)
        {
        }

        public EntityCollection(List<T> items) : base(items)
        {
        }
    }
}
