/*
 * List of sequence templates that also inherits from a JSON configuration base, which rules out
 * deriving from List. Every IList member forwards to a private List instance.
 */
using System.Collections;
using System.Collections.Generic;
using Flash.Common.Configuration;

namespace Flash.Configuration.Sequence
{
    public class SequenceTemplateList : ConfigJson<SequenceTemplateList>, IList<SequenceTemplate>
    {
        /// <summary>
        /// Created once and never replaced, so the list stays writable and IsReadOnly returns
        /// false. The indexer, Insert and RemoveAt follow List rules and throw
        /// ArgumentOutOfRangeException on a bad index.
        /// </summary>
        private readonly IList<SequenceTemplate> _list = new List<SequenceTemplate>();

        public IEnumerator<SequenceTemplate> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        public void Add(SequenceTemplate item)
        {
            _list.Add(item);
        }

        public void Clear()
        {
            _list.Clear();
        }

        public bool Contains(SequenceTemplate item)
        {
            return _list.Contains(item);
        }

        public void CopyTo(SequenceTemplate[] array, int arrayIndex)
        {
            _list.CopyTo(array, arrayIndex);
        }

        public bool Remove(SequenceTemplate item)
        {
            return _list.Remove(item);
        }

        public int Count => _list.Count;

        public bool IsReadOnly => _list.IsReadOnly;

        public int IndexOf(SequenceTemplate item)
        {
            return _list.IndexOf(item);
        }

        public void Insert(int index, SequenceTemplate item)
        {
            _list.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            _list.RemoveAt(index);
        }

        public SequenceTemplate this[int index]
        {
            get => _list[index];
            set => _list[index] = value;
        }
    }
}
