using System;
using System.Linq.Expressions;

namespace Bravilio.Extensions
{
    /// <summary>
    /// Reads member names from lambda expressions over <typeparamref name="T"/>.
    /// </summary>
    public static class TypeExtensions<T>
    {
        /// <summary>
        /// The name of the property the expression reads, as in x => x.Length.
        /// </summary>
        public static string GetProperty<TProperty>(Expression<Func<T, TProperty>> expression)
        {
            var body = expression.Body is UnaryExpression unary ? unary.Operand : expression.Body;
            return ((MemberExpression)body).Member.Name;
        }
    }
}
