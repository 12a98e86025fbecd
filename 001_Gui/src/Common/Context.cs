/*
 * Base for key resolvers: a Context converts implicitly to a ContextKeyResolver delegate bound to
 * its resolve method, and + combines contexts into one multicast resolver that calls each of them
 * in turn with the same ref arguments.
 */
using UnityEngine;

namespace Common
{
    public abstract class Context
    {
        public static implicit operator ContextKeyResolver(Context context)
        {
            return new ContextKeyResolver(context.resolve);
        }

        public static ContextKeyResolver operator +(ContextKeyResolver lhs, Context rhs)
        {
            return lhs + (ContextKeyResolver)rhs;
        }

        public static ContextKeyResolver operator +(Context lhs, Context rhs)
        {
            return (ContextKeyResolver)lhs + rhs;
        }

        /// <summary>
        /// Implementations set value and make result true when they answer a key.
        /// </summary>
        public abstract void resolve(string key, ref string value, ref bool result);
    }
}
