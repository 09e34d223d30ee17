/*
 * Builds the two list-item layouts for this page in code, one for contacts and one for equipment.
 * Each template makes a margin-padded grid in which fixed caption labels sit beside labels bound
 * to the item's properties, and wraps that grid in a ViewCell for a list. Both templates use
 * CreateBoundLabel for the bound side.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MivoVik.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MivoVik.Forms.UI.Views
{
    public partial class InverterizingView : BaseContentPage<InverterizingViewModel>
    {
        private DataTemplate CreateContactTemplate()
        {
            // The lambda runs each time the list needs a new cell, so every cell gets its own grid
            // and labels rather than sharing one view tree.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Margin = new Thickness(4),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                // Each caption goes in column 0 and its bound value in column 1, one field per
                // row, matching the three Auto rows added above.
                grid.Children.Add(new Label { Text = "Name:" }, 0, 0);
                grid.Children.Add(CreateBoundLabel("Name"), 1, 0);
                grid.Children.Add(new Label { Text = "Email:" }, 0, 1);
                grid.Children.Add(CreateBoundLabel("Email"), 1, 1);
                grid.Children.Add(new Label { Text = "Phone:" }, 0, 2);
                grid.Children.Add(CreateBoundLabel("Phone"), 1, 2);

                return new ViewCell { View = grid };
            });
        }

        private DataTemplate CreateEquipmentTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Margin = new Thickness(4),
                    RowSpacing = 0,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star }
                    },
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    }
                };

                // A style with no key in the grid's resources acts as an implicit style, so every
                // Label in this grid is left-aligned with zero margin.
                var labelStyle = new Style(typeof(Label));
                labelStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Start });
                labelStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0) });
                grid.Resources.Add(labelStyle);

                // Fields sit as two caption/value pairs per row: Serial# and Status in columns 0
                // and 1, Make and Model in columns 2 and 3, across rows 0 and 1.
                grid.Children.Add(new Label { Text = "Serial#:" }, 0, 0);
                grid.Children.Add(CreateBoundLabel("SerialNumber"), 1, 0);
                grid.Children.Add(new Label { Text = "Make:" }, 2, 0);
                grid.Children.Add(CreateBoundLabel("Make"), 3, 0);
                grid.Children.Add(new Label { Text = "Model:" }, 2, 1);
                grid.Children.Add(CreateBoundLabel("Model"), 3, 1);
                grid.Children.Add(new Label { Text = "Status:" }, 0, 1);
                grid.Children.Add(CreateBoundLabel("Status"), 1, 1);

                return new ViewCell { View = grid };
            });
        }

        /// <summary>
        /// The path resolves against the label's BindingContext, which the label inherits from the
        /// cell showing a list item.
        /// </summary>
        private static Label CreateBoundLabel(string path)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, path);
            return label;
        }
    }
}
