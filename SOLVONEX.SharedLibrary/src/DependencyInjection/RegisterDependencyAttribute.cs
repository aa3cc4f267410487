/*
 * Attribute data a class can carry for registration: an optional type to register it as, a
 * DependencyReuse value that defaults to Transient, and an optional view name; the generic
 * subclass fills the type from its type argument.
 */
using System;

namespace SOLVONEX.SharedLibrary.DependencyInjection
{
    /// <summary>
    /// With Inherited false and AllowMultiple false, a class has at most one of these, and
    /// subclasses do not pick it up from a base class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]

    /// <summary>
    /// Indicates how a Type should be registered to Microsoft Dependency Injection.
    /// </summary>
    public class RegisterDependencyAttribute : Attribute
    {
        // This is a positional argument
        public RegisterDependencyAttribute(Type registerAsType = null, DependencyReuse reuse = DependencyReuse.Transient, string viewName = null)
         {
             Reuse = reuse;
             ViewName = viewName;
             RegisterAsType = registerAsType;
         }
        
        /// <summary>
        /// Puts reuse first so a class can be marked with only a reuse value; the type is passed on
        /// as null.
        /// </summary>
        public RegisterDependencyAttribute(DependencyReuse reuse, string viewName = null) : this(null, reuse, viewName)
        {
        }

        public DependencyReuse Reuse { get; set; } 
        
        public string ViewName { get; set; }  
        
        /// <summary>
        /// Null unless a type was given, directly or through the generic subclass.
        /// </summary>
        public Type RegisterAsType { get; set; }  
    }
    
    ///\<inheritdoc\>
    public class RegisterDependencyAttribute<TRegisterAsType> : RegisterDependencyAttribute
    {
        // This is a positional argument
        public RegisterDependencyAttribute(DependencyReuse reuse = DependencyReuse.Transient, string viewName = null) : base(typeof(TRegisterAsType), reuse, viewName)
        {
            
        }
    }
}
