/*
 * Shows the selected delivery notes in a popup whose binding context is a view model built from
 * that list. The constructor gives each of the two lists its row template. OnAppearing then shows
 * one pair of stacks and hides the other, chosen by the page id passed in. The close button pops
 * the popup with animation.
 */
using NORTALIX.ViewModels;
using System;
using System.Collections.Generic;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using NORTALIX.Models;

namespace NORTALIX.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeliveryNoteDetailPopup : PopupPage
    {
        private DeliveryNoteDetailPopupViewModel deliveryNoteDetailPopupVM;
        /// <summary>
        /// Kept from the constructor only so that OnAppearing can pick which layout to show.
        /// </summary>
        string pageName;
        public DeliveryNoteDetailPopup(List<DeliveryNoteModel> deliveryNotesSelected, string PageId)
        {
            InitializeComponent();
            // A note's row shows its items, damaged and returned goods; after a return of all
            // goods, the note alone.
            lsvSomeReturn.ItemTemplate = new DataTemplate(CreateDeliveryNoteCell);
            lsvAllReturn.ItemTemplate = new DataTemplate(LoadDeliveryNoteTemplate);
            deliveryNoteDetailPopupVM = new DeliveryNoteDetailPopupViewModel(deliveryNotesSelected);
            pageName = PageId;
            BindingContext = deliveryNoteDetailPopupVM;
        }
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            popupPage.HeightRequest = height;
            // The scroll view is kept 100 units shorter than the popup, so a height of 700 gives
            // it 600.
            scrollview.HeightRequest = height - 100;
        }

        protected override void OnAppearing()
        {
            
            // Any other id, null included, falls to the partial-return layout, because string
            // equality is exact and case-sensitive.
            if (pageName == "ALLRETURN")
            {
                stackSomeReturn.IsVisible = false;
                stackSomeReturnH.IsVisible = false;
                stackAllReturn.IsVisible = true;
                stackAllReturnH.IsVisible = true;
            }
            else
            {
                stackAllReturnH.IsVisible = false;
                stackAllReturn.IsVisible = false;
                stackSomeReturn.IsVisible = true;
                stackSomeReturnH.IsVisible = true;
            }
        }
        private async void BtnClose_Clicked(object sender, EventArgs e)
        {
           // Removes the topmost page from the shared popup stack, with animation.
           await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
