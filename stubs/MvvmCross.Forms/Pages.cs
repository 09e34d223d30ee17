// Stand-in for MvvmCross.Forms (views): content pages bound to their view model, which follows the page's appearing and disappearing.
using System;
using System.Collections;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Forms.Views
{
    public class MvxContentPage : ContentPage
    {
        /// <summary>The page's BindingContext; setting it calls OnViewModelSet.</summary>
        public IMvxViewModel ViewModel
        {
            get => BindingContext as IMvxViewModel;
            set
            {
                BindingContext = value;
                OnViewModelSet();
            }
        }

        protected virtual void OnViewModelSet() { }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ViewModel?.ViewAppearing();
            ViewModel?.ViewAppeared();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ViewModel?.ViewDisappearing();
            ViewModel?.ViewDisappeared();
        }
    }

    public class MvxContentPage<TViewModel> : MvxContentPage where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => base.ViewModel as TViewModel;
            set => base.ViewModel = value;
        }
    }
}

namespace MvvmCross.ViewModels
{
    /// <summary>Names the view model a view is for, when its name does not say it.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MvxViewForAttribute : Attribute
    {
        public MvxViewForAttribute(Type viewModel)
        {
            ViewModel = viewModel;
        }

        public Type ViewModel { get; }
    }
}

namespace MvvmCross.Binding.Extensions
{
    public static class MvxEnumerableExtensions
    {
        public static int Count(this IEnumerable items)
        {
            var count = 0;
            foreach (var _ in items)
                count++;
            return count;
        }
    }
}
