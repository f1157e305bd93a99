using Zensano.Tenant.Domain;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    /// <summary>
    /// PIN entry view: a row of PIN_LENGTH indicator dots above a 4×3 grid of digit buttons, with
    /// delete in the bottom-right cell.
    /// </summary>
    public class DigitalNumpadGrid : CTStackLayout
    {
        public class Constants
        {
            public class Grid
            {
                // The width of the gap between each of the row numbers.
                public const double DEFAULT_COLUMN_SPACING = 33;
                // The roundness of the row-wise corners of each of the row numbers.
                public const int DEFAULT_CORNER_RADIUS = 33;
                // The font size of the row numbers.
                public const double DEFAULT_FONT_SIZE = 32;
                // The height of the row numbers panel.
                public const double DEFAULT_HEIGTH_REQUEST = 313;
                // The height of the gap between each of the column numbers.
                public const double DEFAULT_ROW_SPACING = 16.33;
                // The width of the row numbers panel.
                public const double DEFAULT_WIDTH_REQUEST = 264;
            }
            public class EnteredDigitIndicator
            {
                public const double MIN_BOTTOM_MARGIN = 20;
                // The default thickness property for the entered pin digits.
                public static Thickness DEFAULT_MARGIN = new Thickness(0, 50, 0, 30);
                // The default height of the entered pin digits.
                public static double HEIGHT_REQUEST = 16;
            }
            public class ParentStackLayout
            {
                // The height of the entire pin entry layout.
                public const double DEFAULT_HEIGTH_REQUEST = 402;
                // The width of the entire pin entry layout.
                public const double DEFAULT_WIDTH_REQUEST = 264;
                // The minimum thickness.Top property for the entered pin digits.
                public const double MIN_TOP_MARGIN = 20;
            }
        }
        // The command types this view can invoke.
        public enum CommandType
        {
            OnDigitEntered,
            OnDigitRemoved,
            OnPinEntered,
        }
        
        // The required PIN length.
        private const int PIN_LENGTH = 4;
        // The models of the entered pin digits.
        private readonly BindableEnteredPinDigitModel[] enteredDigits;
        // Semaphore that avoids a thread clash error caused between the Grid tap events and "SetChildView".
        private SemaphoreSlim childViewSemaphore = new SemaphoreSlim(1, 1);
        // Whether the child view is set.
        private bool childViewSet;
        // BindableProperty that is used in XAML to set the ViewModel for this view.
        public static BindableProperty ViewModelProperty = BindableProperty.Create("ViewModel", typeof(PinNumpadViewModel), typeof(DigitalNumpadGrid), null, BindingMode.TwoWay);
        // Command instance for handling taps on number digits.
        private Command<string> DigitEnteredCommand;
        // Command instance for handling taps on the erase/remove-digit button.
        private Command DigitRemovedCommand;
        // The digit indicator panel that shows current entered pin digits.
        private StackLayout enteredDigitsView;
        // The width of the gap between each of the row numbers.
        private double gridColumnSpacing;
        // The roundness of the row-wise corners of each of the row numbers.
        private int gridDigitCornerRadius;
        // The font size of the row numbers.
        private double gridDigitFontSize;
        // The height of the row numbers panel.
        private double gridHeightRequest;
        // The height of the gap between each of the column numbers.
        private double gridRowSpacing;
        // Margin of the digit indicator panel.
        private Thickness margin = Constants.EnteredDigitIndicator.DEFAULT_MARGIN;
        // The width of the row numbers panel.
        private double gridWidthRequest;
        
        // The ViewModel for the view.
        public PinNumpadViewModel ViewModel { get { return (PinNumpadViewModel) GetValue(ViewModelProperty); } set { SetValue(ViewModelProperty, value); } }

        // Construct the view.
        public DigitalNumpadGrid()
        {
            HeightRequest = Constants.ParentStackLayout.DEFAULT_HEIGTH_REQUEST;
            WidthRequest = Constants.ParentStackLayout.DEFAULT_WIDTH_REQUEST;

            gridColumnSpacing = Constants.Grid.DEFAULT_COLUMN_SPACING;
            gridRowSpacing = Constants.Grid.DEFAULT_ROW_SPACING;
            gridDigitCornerRadius = Constants.Grid.DEFAULT_CORNER_RADIUS;
            gridDigitFontSize = Constants.Grid.DEFAULT_FONT_SIZE;
            gridHeightRequest = Constants.Grid.DEFAULT_HEIGTH_REQUEST;
            gridWidthRequest = Constants.Grid.DEFAULT_WIDTH_REQUEST;

            // One indicator model per PIN position; a model counts as entered when its Index is
            // below the entered PIN's length.
            enteredDigits = Enumerable.Range(0, PIN_LENGTH).Select((int index) => new BindableEnteredPinDigitModel(index, false)).ToArray();

            DigitEnteredCommand = new Command<string>(async (string digit) => await OnDigitEntered(digit));
            DigitRemovedCommand = new Command(async () => await OnDigitRemoved());

            // The first build is queued here; enteredDigitsView stays null until that queued block
            // runs on the main thread.
            SetChildView();
        }
        
        // Processes the digit number.
        async Task OnDigitEntered(string digit)
        {
            // The view model hook runs before the length check, so it fires even for taps on a
            // full PIN. ViewModel must be bound before any tap.
            await (ViewModel.OnDigitEntered?.Invoke() ?? Task.CompletedTask);
            // Digits beyond PIN_LENGTH are ignored, so the PIN never grows past 4 characters.
            if (ViewModel.EnteredPin.Length < PIN_LENGTH)
            {
                ViewModel.EnteredPin += digit;
                await ToggleEnableButtonValues();
            }
        }

        // Removes a digit from the pin characters.
        async Task OnDigitRemoved()
        {
            await (ViewModel.OnDigitRemoved?.Invoke() ?? Task.CompletedTask);
            // Delete on an empty PIN still runs the hook but changes nothing else.
            if (ViewModel.EnteredPin.Length > 0)
            {
                // Drops the last character, e.g. "123" becomes "12".
                ViewModel.EnteredPin = ViewModel.EnteredPin.Remove(ViewModel.EnteredPin.Length - 1);
                await ToggleEnableButtonValues();
            }
        }

        // Clears the pin.
        public void ClearPin()
        {
            ViewModel.EnteredPin = string.Empty;
            // ToggleEnableButtonValues disables the view once the PIN is full; clearing must turn
            // it back on.
            this.IsEnabled = true;
            foreach (BindableEnteredPinDigitModel model in enteredDigits)
            {
                model.Entered = false;
            }
            // The indicator frames copy the model colors when created, so they must be rebuilt
            // after the models change.
            ResetEnteredDigitsChildView();
        }

        // Rebuilds the entered digits indicator.
        private void ResetEnteredDigitsChildView()
        {
            // Frames are not bound to their models, so every change to Entered needs this rebuild
            // to show up.
            enteredDigitsView.Children.Clear();
            foreach (BindableEnteredPinDigitModel model in enteredDigits)
            {
                enteredDigitsView.Children.Add(new CTFrame
                {
                    Padding = 0,
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Start,
                    BorderColor = Colors.White,
                    CornerRadius = 6,
                    Margin = new Thickness(4, 0),
                    HeightRequest = 12,
                    WidthRequest = 12,
                    BackgroundColor = model.Color
                });
            }
        }

        // Set the child view.
        private void SetChildView()
        {
            // UI changes must run on the main thread. Each call discards the whole layout and
            // rebuilds it from the current grid* fields and margin.
            Task.Run(async () =>
            {
                await childViewSemaphore.WaitAsync();
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Removes the previous indicator and grid, so a rebuild after scaling replaces
                    // them rather than stacking a second copy.
                    Children.Clear();
                    this.enteredDigitsView = new StackLayout 
                    {
                        Margin = margin,
                        HeightRequest = Constants.EnteredDigitIndicator.HEIGHT_REQUEST,
                        Orientation = StackOrientation.Horizontal, 
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.EndAndExpand,
                    };
                    ResetEnteredDigitsChildView();
                    Children.Add(enteredDigitsView);

                    CTGrid ctgrid = new CTGrid
                    {
                        RowDefinitions = new RowDefinitionCollection(),
                        ColumnDefinitions = new ColumnDefinitionCollection(),
                        HeightRequest = gridHeightRequest,
                        WidthRequest = gridWidthRequest,
                        RowSpacing = gridRowSpacing,
                        ColumnSpacing = gridColumnSpacing
                    };
                    Children.Add(ctgrid);
                    // Four equal star rows and three equal star columns share the grid's requested
                    // size.
                    for (int rowIndex = 0; rowIndex < 4; rowIndex++)
                    {
                        ctgrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    }
                    for (int colIndex = 0; colIndex < 3; colIndex++)
                    {
                        ctgrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    }
                    // Cell i sits at row i / 3, column i % 3. Rows 0–2 show (i + 1) % 10, i.e.
                    // 1–9; e.g. i = 4 is row 1, column 1, showing "5".
                    for (int digitIndex = 0; digitIndex < 12; digitIndex++)
                    {
                        int rowIndex = digitIndex / 3;
                        int colIndex = digitIndex % 3;
                        // In the bottom row only the middle cell (i = 10) holds a digit, "0";
                        // column 2 holds delete and column 0 stays empty.
                        if (rowIndex != 3 || colIndex == 1)
                        {
                            string digit = rowIndex < 3 ? ((digitIndex + 1) % 10).ToString() : "0";
                            Label label = new Label
                            {
                                Text = digit,
                                FontSize = gridDigitFontSize,
                                HorizontalOptions = LayoutOptions.Center,
                                TextColor = Color.White,
                                VerticalOptions = LayoutOptions.Center,
                            };
                            // The label and the button in the same cell both send the same digit,
                            // so a tap on either enters it.
                            label.GestureRecognizers.Add(new TapGestureRecognizer()
                            {
                                Command = DigitEnteredCommand,
                                CommandParameter = digit
                            });
                            Grid.SetRow(label, rowIndex);
                            Grid.SetColumn(label, colIndex);
                            ctgrid.Children.Add(label);

                            Button button = new Button
                            {
                                StyleClass = new List<string> { "ResponsiveDigitButton" },
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.Center,
                                Command = DigitEnteredCommand,
                                CommandParameter = digit,
                                IsEnabled = this.IsEnabled,
                                BackgroundColor = Color.White,
                                CornerRadius = gridDigitCornerRadius,
                                WidthRequest = 2 * gridDigitCornerRadius,
                                HeightRequest = 2 * gridDigitCornerRadius
                            };
                            Grid.SetRow(button, rowIndex);
                            Grid.SetColumn(button, colIndex);
                            ctgrid.Children.Add(button);
                        }
                        else if (colIndex == 2)
                        {
                            Button button = new Button
                            {
                                StyleClass = new List<string> { "ResponsiveDigitButton" },
                                Command = DigitRemovedCommand,
                                IsEnabled = this.IsEnabled,
                                CornerRadius = 1000,
                                ImageSource = Images.NumberPadDeleteButton,
                                BackgroundColor = Color.Transparent
                            };
                            Grid.SetRow(button, rowIndex);
                            Grid.SetColumn(button, colIndex);
                            ctgrid.Children.Add(button);
                        }
                    }
                });
                childViewSemaphore.Release();
            });
        }

        // Toggles the enabling of the number buttons based on entered pin length.
        async Task ToggleEnableButtonValues()
        {
            // At PIN_LENGTH digits the view is disabled; ClearPin is what enables it again.
            this.IsEnabled = ViewModel.EnteredPin.Length < PIN_LENGTH;
            foreach (BindableEnteredPinDigitModel model in enteredDigits)
            {
                // With "12" entered, indices 0 and 1 are marked and 2 and 3 are not.
                model.Entered = model.Index < ViewModel.EnteredPin.Length;
            }
            ResetEnteredDigitsChildView();
            // Fires only at exactly PIN_LENGTH digits. Unlike the other hooks, OnPinEntered is
            // called without a null check, so it must be set.
            if (ViewModel.EnteredPin.Length == PIN_LENGTH)
            {
                await ViewModel.OnPinEntered();
            } 
        }

        // Scales this view based on navigation popup view size changes.
        protected override void OnSizeAllocated(double width, double height)
        {
            // Sizes are -1 before the first layout. Scaling happens at most once; childViewSet is
            // set only when a rebuild is triggered, so layouts that fit keep being checked.
            if (width > -1 && height > -1 && !childViewSet)
            {
                bool shouldResetChildView = false;
                double containerWidth = width;
                double containerHeight = height;
                // Actual width over requested width, e.g. 240 / 264 ≈ 0.909.
                double normalizedWidthRatio = Math.Round(containerWidth) / Math.Round(WidthRequest);
                // When height is short, the indicator's top margin is shrunk first, down to
                // MIN_TOP_MARGIN (20). With a top of 50 this wins back up to 30.
                if (Math.Floor(containerHeight) < Math.Floor(HeightRequest))
                {
                    double remainingHeight = HeightRequest - containerHeight;
                    double topMarginDifference = margin.Top - Constants.ParentStackLayout.MIN_TOP_MARGIN;
                    // E.g. height 380 of 402: 22 is missing, which is under 30, so the top becomes
                    // 28, HeightRequest 380 and containerHeight counts as 402. At height 360 the
                    // top drops to 20 and containerHeight becomes 390.
                    containerHeight += Math.Min(remainingHeight, topMarginDifference);
                    Thickness newMargin = new Thickness(margin.Left, remainingHeight < topMarginDifference ? 
                        (margin.Top - remainingHeight) : Constants.ParentStackLayout.MIN_TOP_MARGIN, margin.Right, margin.Bottom);
                    double measuredTopMargin = margin.Top - newMargin.Top;
                    HeightRequest -= measuredTopMargin;
                    margin = newMargin;
                    shouldResetChildView = true;
                }
                // A fixed 89 is taken off before comparing with the grid height; at full size (402
                // - 89) / 313 = 1.
                double normalizedHeightRatio = Math.Round(containerHeight - 89)
                    / Math.Round(gridHeightRequest);
                // The smaller ratio is used so the grid fits both ways.
                double measuredRatio = Math.Min(normalizedWidthRatio, normalizedHeightRatio);
                // Rounding to 4 places keeps floating-point noise just below 1 from triggering a
                // scale.
                if (Math.Round(measuredRatio, 4) < 1)
                {
                    gridColumnSpacing *= measuredRatio;
                    gridRowSpacing *= measuredRatio;
                    gridHeightRequest = Math.Round(gridHeightRequest * measuredRatio);
                    gridWidthRequest = Math.Round(gridWidthRequest * measuredRatio);
                    // Floored to an int, e.g. 33 × 0.9 = 29.7 becomes 29, which gives 58×58
                    // buttons.
                    gridDigitCornerRadius = (int)Math.Floor(gridDigitCornerRadius * measuredRatio);
                    gridDigitFontSize *= measuredRatio;
                    shouldResetChildView = true;
                }
                if (shouldResetChildView)
                {
                    // Set before rebuilding so later size allocations don't scale again; repeated
                    // scaling would compound the ratios.
                    childViewSet = true;
                    SetChildView();
                }
            }
            base.OnSizeAllocated(width, height);
        }
    }
}
