/*
 * Bindable service-part line item read from JSON. Quantity and Price each recompute TotalPrice on
 * every set, and TotalPrice raises PriceChanged with the old and new totals. Because both setters
 * recompute, JSON can set "qty" and "price" in either order and the total still ends as quantity
 * times price. The quantity commands are created once and change Quantity, which drives the same
 * chain.
 */
using System;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Newtonsoft.Json;

namespace MivoVik.Core.DataModel
{
    public class ServicePart : MvxNotifyPropertyChanged
    {
        [JsonIgnore]
        private ICommand quantityIncreaseCommand;

        [JsonIgnore]
        private ICommand quantityDecreaseCommand;

        /// <summary>
        /// Raised from the TotalPrice setter with both values as decimals, so listeners can apply
        /// the difference to a running sum.
        /// </summary>
        [JsonIgnore]
        public EventHandler<PriceChangedEventArgs> PriceChanged;

        [JsonIgnore]
        private string stSNID;
        [JsonProperty(PropertyName = "stsnid")]
        public string StSNID { get => stSNID; set => SetProperty(ref stSNID, value); }

        [JsonIgnore]
        private float quantity;
        [JsonProperty(PropertyName = "qty")]
        public float Quantity
        {
            get => quantity;
            set
            {
                // TotalPrice is recomputed even when the quantity is unchanged. For example,
                // quantity 2 and price 3.5 give 7, and setting quantity to 3 raises PriceChanged
                // from 7 to 10.5.
                SetProperty(ref quantity, value);

                TotalPrice = value * Price;
            }
        }

        [JsonIgnore]
        private string productName;
        [JsonProperty(PropertyName = "productname")]
        public string ProductName { get => productName; set => SetProperty(ref productName, value); }

        [JsonIgnore]
        private float price;
        [JsonProperty(PropertyName = "price")]
        public float Price
        {
            get => price;
            set
            {
                SetProperty(ref price, value);

                TotalPrice = Quantity * value;
            }
        }

        [JsonIgnore]
        private int hours;
        [JsonProperty(PropertyName = "hours")]
        public int Hours { get => hours; set => SetProperty(ref hours, value); }

        [JsonIgnore]
        private string date;
        [JsonProperty(PropertyName = "date")]
        public string Date { get => date; set => SetProperty(ref date, value); }

        [JsonIgnore]
        private string spec1;
        [JsonProperty(PropertyName = "spec1")]
        public string Spec1 { get => spec1; set => SetProperty(ref spec1, value); }


        [JsonIgnore]
        private float totalPrice;
        /// <summary>
        /// Not serialized; always derived from Quantity and Price through their setters.
        /// </summary>
        [JsonIgnore]
        public float TotalPrice
        {
            get => totalPrice;
            set
            {
                var p = totalPrice;
                SetProperty(ref totalPrice, value);
                // PriceChanged fires on every assignment, even when SetProperty finds the value
                // unchanged.
                PriceChanged?.Invoke(this, new PriceChangedEventArgs { NewPrice = (decimal)value, OldPrice = (decimal)p });
            }
        }

        [JsonIgnore]
        public ICommand QuantityIncreaseCommand
        {
            get
            {
                quantityIncreaseCommand = quantityIncreaseCommand ?? new MvxCommand(() =>
                {
                    // Quantity is a float, so each step adds or removes 1.0.
                    Quantity++;
                });
                return quantityIncreaseCommand;
            }
        }

        [JsonIgnore]
        public ICommand QuantityDecreaseCommand
        {
            get
            {
                quantityDecreaseCommand = quantityDecreaseCommand ?? new MvxCommand(() =>
                {
                    Quantity--;
                }, () => {
                    // Decreasing is only allowed while the quantity is above zero.
                    return Quantity > 0;
                });
                return quantityDecreaseCommand;
            }
        }
    }
}
