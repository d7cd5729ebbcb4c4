/*
 * Returns the name of the member read in a lambda such as () => obj.Prop. Any other lambda body,
 * such as a method call or constant, throws ArgumentException.
 */
using System;
using System.Linq.Expressions;

namespace LORRIVEX.JsonAdapter.Helpers
{
    public static class MemberToStringConverter
    {
        public static string GetName(Expression<Func<object>> action)
        {
            LambdaExpression expression = action;
            MemberExpression memberExpression = null;
            if (expression == null)
            {
                throw new ArgumentNullException("action");
            }
            else if (expression.Body.NodeType == ExpressionType.Convert)
            {
                // Value-type members are boxed to object, so their body is a Convert node whose
                // operand is the member access.
                memberExpression = (((UnaryExpression)expression.Body).Operand as MemberExpression);
            }
            else if (expression.Body.NodeType == ExpressionType.MemberAccess)
            {
                memberExpression = expression.Body as MemberExpression;
            }

            if (memberExpression == null)
            {
                throw new ArgumentException("action");
            }

            return memberExpression.Member.Name;
        }
    }
}
