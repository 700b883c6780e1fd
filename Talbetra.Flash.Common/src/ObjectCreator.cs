/*
 * Base class in which subclasses record the objects they create in a private list. Callers read
 * them back in insertion order, either filtered by type or all at once.
 */
using System.Collections.Generic;

namespace Talbetra.Flash.Common
{
    public abstract class ObjectCreator
    {
        private readonly List<object> _createdObjects;

        protected ObjectCreator()
        {
            _createdObjects = new List<object>();
        }

        protected void AddToCreatedObjects(object o)
        {
            _createdObjects.Add(o);
        }

        protected void AddToCreatedObjects(IEnumerable<object> objects)
        {
            _createdObjects.AddRange(objects);
        }

        public IEnumerable<TObject> GetCreatedObjects<TObject>()
        {
            var result = new List<TObject>();

            TObject obj;
            foreach (var o in _createdObjects)
            {
                // The is-check skips nulls and other types. It keeps instances of subclasses and
                // of implementing types.
                if (!(o is TObject)) continue;

                obj = (TObject) o;
                result.Add(obj);
            }

            return result;
        }

        public IEnumerable<object> GetAllCreatedObjects()
        {
            // Returns the internal list itself, so later additions show up through the returned
            // reference.
            return _createdObjects;
        }
    }
}
