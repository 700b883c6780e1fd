/*
 * Checks that a property source holds every required key and throws TalbetraException naming the
 * owner and the first missing key. The class is marked obsolete with the error flag set.
 */
using System;
using Talbetra.Common.Utility;

namespace Talbetra.Flash.Common
{
    [Obsolete("Unused and unmaintained", true)]
    public class PropertySourceChecker
    {
        private readonly PropertySource _propertySource;
        private readonly object _owner;

        public PropertySourceChecker(PropertySource propertySource, object owner)
        {
            _propertySource = propertySource;
            _owner = owner;
        }

        public void CheckMissingKey(params string[] requiredKeys)
        {
            // Keys are checked in order, and the first missing one stops the check. An empty key
            // list passes.
            foreach (var k in requiredKeys)
            {
                if (_propertySource.Exists(k))
                {
                    continue;
                }

                throw new TalbetraException(string.Format("[{0}] error on checking property keys, required property missing: {1}", _owner, k));
            }
        }
    }
}
