/*
 * Tests whether a type is a delegate or an expression-tree type, derived types included, such as
 * Action or Expression<Func<int>>.
 */
using System;
using System.Linq.Expressions;

namespace Flash.Utils.Misc.Extensions
{
    public static class TypeExtensions
    {
        public static bool IsDelegateType(this Type type)
        {
            return typeof(Delegate).IsAssignableFrom(type);
        }

        public static bool IsExpressionType(this Type type)
        {
            return typeof(Expression).IsAssignableFrom(type);
        }
    }
}
