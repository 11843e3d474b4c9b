/*
 * Exception for a template part that was not found; its Message joins the part name, passed as the
 * base message, with the part type's full name.
 */
using System;

namespace Torrarex.Win10.StarClub.Controls
{
    public sealed class MissingTemplatePartException: Exception
    {
        private readonly Type partType;

        public override string Message
        {
            get { return "Part name: " + base.Message + Environment.NewLine + "Part type: " + partType.FullName; }
        }

        public MissingTemplatePartException(Type partType, string name)
            : base(name)
        {
            this.partType = partType;
        }
    }
}
