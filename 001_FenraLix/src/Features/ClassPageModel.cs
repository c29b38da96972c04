/*
 * Holds the class a page displays. Init takes the navigation init data and stores it as
 * SelectedClass, raising change notice for the page bindings.
 */
using FenraLix.AppResources;
using FenraLix.Core.Exceptions;
using FenraLix.Extensions;
using FenraLix.Models;
using FenraLix.SharedServices;
using Xamarin.Forms;

namespace FenraLix.Features
{
    public class ClassPageModel : FreshMvvm.FreshBasePageModel
    {
        ClassModel _selectedClass;

        public ClassModel SelectedClass
        {
            get => _selectedClass;
            set
            {
                if (Equals(_selectedClass, value))
                {
                    return;
                }

                _selectedClass = value;
                RaisePropertyChanged(nameof(SelectedClass));
            }
        }

        public ClassPageModel()
        {
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            // The as cast yields null when the init data is missing or is not a ClassModel, so
            // SelectedClass becomes null instead of throwing.
            SelectedClass = initData as ClassModel;
        }
    }
}
