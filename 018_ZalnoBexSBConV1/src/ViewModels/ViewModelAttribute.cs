using System;

namespace ZalnoBex.SBConV1.ViewModels
{
    /// <summary>
    /// Names the view that shows a view model, by type or by full type name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ViewModelAttribute : Attribute
    {
        public ViewModelAttribute(Type viewType)
        {
            ViewType = viewType;
        }

        public ViewModelAttribute(string viewTypeName)
        {
            ViewType = Type.GetType(viewTypeName);
        }

        public Type ViewType { get; }
    }
}
