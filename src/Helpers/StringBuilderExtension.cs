/*
 * Adds a conditional append to StringBuilder that returns the same builder, so calls can be
 * chained.
 */
using System;
using System.Text;

namespace Torrarex.Win10.StarClub.Helpers
{
    public static class StringBuilderExtension
    {
        public static StringBuilder AppendIf(this StringBuilder builder, string value, Func<bool> condition)
        {
            if (builder == null)
            {
                throw new ArgumentNullException("builder");
            }

            // A null condition counts as true, so the value is appended with no check.
            if (condition == null || condition())
            {
                builder.Append(value);
            }

            return builder;
        }
    }
}
