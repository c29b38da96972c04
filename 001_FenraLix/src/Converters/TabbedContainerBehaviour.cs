using System;
using Xamarin.Forms;
namespace FenraLix.Converters
{
	/// <summary>
	/// Creates Behaviour for the tabbed pages to perform the action while switching the tabs.
	/// </summary>
	public class TabbedContainerBehaviour : Behavior<TabbedPage>
    {
		TabbedPage _page;
        /// <summary>
        /// Object of the tabbpage.
        /// </summary>
		public TabbedPage AssociatedObject
		{
			get
			{
				return this._page;
			}
			set
			{
				if (object.Equals(this._page, value))
					return;
				this._page = value;
				OnPropertyChanged(nameof(AssociatedObject));
			}
		}
        /// <summary>
        /// To perform the action while the tabbed page is changed.
        /// </summary>
        /// <param name="bindable"></param>
		protected override void OnAttachedTo(TabbedPage bindable)
		{
			this.AssociatedObject = bindable;
			// Not unhooked on detach, so the handler stays on the page.
			bindable.CurrentPageChanged += Bindable_CurrentPageChanged;
		}
        /// <summary>
        /// The function which action to be called while the tabbed page is changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		void Bindable_CurrentPageChanged(object sender, EventArgs e)
		{
            //Clears the navigation stack inside the navigation page.
            if (sender as FreshMvvm.FreshTabbedNavigationContainer is FreshMvvm.FreshTabbedNavigationContainer tabbed)
            {
                var page = tabbed.CurrentPage;
                if(tabbed.CurrentPage is NavigationPage nav)
                {
                    // Not awaited; switching tabs resets that tab's stack to its root page without
                    // waiting.
                    nav.PopToRootAsync();
                }
            }
         
        }

    }
}
