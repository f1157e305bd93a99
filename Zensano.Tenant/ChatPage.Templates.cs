using System.CodeDom.Compiler;
using System.Linq;
using Zensano.Tenant.Mobile.Core;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
	public partial class ChatPage : BindableNavigablePage<ChatPageViewModel>
	{
		void ScrollListView()
		{
			if (list != null && (ViewModel?.Messages?.Any() ?? false))
			{
				list.ScrollTo(ViewModel?.Messages[0], ScrollToPosition.End, false);
			}
		}

		double CalculateScollDistance()
		{
			return list.Height;
		}

		DataTemplate CreateDaySeparatorTemplate()
		{
			return new DataTemplate(() => new ChatHistoryDaySeparatorTemplate());
		}

		DataTemplate CreateReceivedMessageTemplate()
		{
			return new DataTemplate(() => new ChatHistoryReceivedMessageTemplate());
		}

		DataTemplate CreateSentMessageTemplate()
		{
			return new DataTemplate(() => new ChatHistorySentMessageTemplate());
		}

		DataTemplate CreateNotificationMessageTemplate()
		{
			return new DataTemplate(() => new NotificationMessageTemplate());
		}

		DataTemplate CreatePhotoTemplate()
		{
			return new DataTemplate(() =>
			{
				var image = new Image
				{
					Margin = new Thickness(0),
					Aspect = Aspect.AspectFill,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand
				};
				image.SetBinding(Image.SourceProperty, "Source");

				var frame = new Frame
				{
					Padding = new Thickness(0, 8, 5, 8),
					BackgroundColor = Colors.GreyBlue,
					HasShadow = false,
					WidthRequest = 68,
					Content = image
				};

				var grid = new Grid
				{
					Padding = new Thickness(0),
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center
				};
				grid.SetBinding(TouchEffect.LongPressCommandProperty, new Binding("BindingContext.SelectPhotoToRemoveCommand", source: this));
				grid.SetBinding(TouchEffect.LongPressCommandParameterProperty, new Binding("."));
				grid.SetValue(TouchEffect.LongPressDurationProperty, 1000);
				grid.Children.Add(frame);

				return grid;
			});
		}

#pragma warning disable 1591, CS0109, RCS1163, RCS1170
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private void __InitComponentRuntime()
		{
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml (this, typeof(global::Zensano.Tenant.ChatPage));
			this.@this = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Zensano.Tenant.BindableNavigablePage<ChatPageViewModel>>((global::Xamarin.Forms.Element)this, "this");
			list = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Zensano.Tenant.CTListView>((global::Xamarin.Forms.Element)this, "list");
			NotificationList = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ListView>((global::Xamarin.Forms.Element)this, "NotificationList");
			chatInputEntry = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Zensano.Tenant.CTChatInputEntry>((global::Xamarin.Forms.Element)this, "chatInputEntry");
		}
	}
}
