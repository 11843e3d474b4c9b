// Stand-in (a replacement written for this build) for the maker's Utils property validation (not to
// be had here): remembers which [MustBe] properties of an entity were set.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Torrarex.Win10.Core.Utils
{
    public interface IValidateProperties
    {
        EntityPropertiesValidator Validator { get; }
    }

    /// <summary>
    /// Marks a property that must be set; a missing critical one makes the entity invalid.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class MustBeAttribute : Attribute
    {
        public bool IsCritical { get; set; } = true;
    }

    public class EntityPropertiesValidator
    {
        private readonly Type _ownerType;
        private readonly HashSet<string> _setProperties = new HashSet<string>();

        public EntityPropertiesValidator(object owner)
        {
            _ownerType = owner.GetType();
        }

        /// <summary>
        /// True when every critical [MustBe] property of the owner's type has been set.
        /// </summary>
        public bool IsValid => !GetMissingProperties(true).Any();

        public void NofifyPropertySet(string propertyName)
        {
            _setProperties.Add(propertyName);
        }

        /// <summary>
        /// Forgets every property set so far, so defaults set in a constructor do not count.
        /// </summary>
        public void Invalidate()
        {
            _setProperties.Clear();
        }

        public IEnumerable<string> GetMissingProperties(bool criticalOnly)
        {
            return _ownerType.GetProperties()
                             .Where(p => p.GetCustomAttribute<MustBeAttribute>() is MustBeAttribute mustBe &&
                                         (mustBe.IsCritical || !criticalOnly) &&
                                         !_setProperties.Contains(p.Name))
                             .Select(p => p.Name);
        }
    }
}
