// Stand-in for FreshMvvm (not served here): the members FenraLix calls. See README.md.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace FreshMvvm
{
    /// <summary>
    /// Base of the page models. FreshPageModelResolver sets CurrentPage and CoreMethods, calls Init
    /// and wires the page's Appearing/Disappearing to ViewIsAppearing/ViewIsDisappearing.
    /// </summary>
    public abstract class FreshBasePageModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The page this model is bound to.
        /// </summary>
        public Page CurrentPage { get; set; }

        public IPageModelCoreMethods CoreMethods { get; set; }

        /// <summary>
        /// The navigation container (by its registered name) that this model pushes and pops on.
        /// </summary>
        public string CurrentNavigationServiceName { get; set; } = Constants.DefaultNavigationServiceName;

        /// <summary>
        /// Called once, with the data given to the resolver or to PushPageModel, before the page's
        /// BindingContext is set.
        /// </summary>
        public virtual void Init(object initData)
        {
        }

        protected virtual void ViewIsAppearing(object sender, EventArgs e)
        {
        }

        protected virtual void ViewIsDisappearing(object sender, EventArgs e)
        {
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// RaisePropertyChanged(() => Property): raises the change for the named member.
        /// </summary>
        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var body = property.Body;
            if (body is UnaryExpression unary)
            {
                body = unary.Operand;
            }
            if (!(body is MemberExpression member))
            {
                throw new ArgumentException("The expression must name a property or field, as in () => Property.", nameof(property));
            }
            RaisePropertyChanged(member.Member.Name);
        }

        internal void WireEvents(Page page)
        {
            page.Appearing += (sender, e) => ViewIsAppearing(sender, e);
            page.Disappearing += (sender, e) => ViewIsDisappearing(sender, e);
        }
    }

    public static class Constants
    {
        public const string DefaultNavigationServiceName = "DefaultNavigationService";
    }
}
