using Xamarin.Forms;

namespace Zensano.Tenant
{
	public partial class InstantParkReceiptPage : BindableNavigablePage<InstantParkReceiptViewModel>
	{
		/// <summary>
		/// Factory for ParkingPassTemplate. Each call must build a new view tree, because the
		/// template creates one per item of ParkingPasses. Paths here resolve against each item,
		/// not the page's ParkingPass.
		/// </summary>
		private object LoadDataTemplate()
		{
			// Grid children are added as column, then row: start date and hours on the left,
			// booked time on the right, hours on the second row.
			return new CTFrame
			{
				Padding = new Xamarin.Forms.Thickness(10),
				BackgroundColor = Colors.LightBlueColor,
				CornerRadius = 10,
				Content = new StackLayout
				{
					Children =
					{
						WithTextBinding(new Label
						{
				            FontFamily= Fonts.NunitoBold,
				            FontSize = 16,
				            HorizontalOptions = LayoutOptions.Start,
				            TextColor= Colors.DarkBlueTextColor
						}, "Sector"),
						new CTGrid
						{
							ColumnDefinitions =
							{
								new ColumnDefinition{Width = new GridLength(0.5, GridUnitType.Star)},
								new ColumnDefinition{Width = new GridLength(0.5, GridUnitType.Star)}
							},
							Children =
							{
								{
									WithTextBinding(new Label
									{
					            		FontFamily= Fonts.NunitoRegular,
                                        FontSize = 14,
					                    HorizontalOptions = LayoutOptions.Start,
										TextColor= Colors.DarkBlueTextColor
					                }, "FormattedStartTime"),
									0, 0
								},
								{
					                WithTextBinding(new Label
					                {
					            		TextColor= Colors.DarkBlueTextColor,
					            		FontFamily= Fonts.NunitoRegular,
                                        FontSize = 11,
					                    HorizontalOptions = LayoutOptions.Start
					                }, "FormattedStartHours"),
									0, 1
								},
								{
					                WithTextBinding(new Label
					                {
					            		FontFamily= Fonts.NunitoRegular,
                                        FontSize = 14,
					                    HorizontalOptions = LayoutOptions.End,
										TextColor= Colors.DarkBlueTextColor
					                }, "OverviewTimeBooked"),
									1, 0
								},
								{
					                WithTextBinding(new Label
					                {
                                        FontFamily= Fonts.NunitoRegular,
                                        FontSize = 11,
					                    HorizontalOptions = LayoutOptions.End,
					                    TextColor= Colors.DarkBlueTextColor
					                }, "OverviewTimeHoursBooked"),
									1, 1
								}
							}
						}
					}
				}
			};
		}

		/// <summary>
		/// Returns the same label so a binding can be set inside the object initializers.
		/// </summary>
		private static Label WithTextBinding(Label label, string path)
		{
			label.SetBinding(Label.TextProperty, path);
			return label;
		}
	}
}
