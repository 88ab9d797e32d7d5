/*
 * Decides whether ads show and drives the purchase and rating prompts, keeping a launch count and
 * a has-rated flag in isolated storage settings. Expose counts the launch, sets UseAdvertising,
 * then hooks the HideAdUnit and Rate commands to the prompts below.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ActivePlayer.Models;
using Aero;
using static Aero.Unity;
using Microsoft.Phone;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework.GamerServices;
using System.Threading.Tasks;

namespace ActivePlayer.ViewModels
{
	public class MarketViewModel : ContextObject, IExposable
	{
		private const string CounterSettingName = "StartupCounter";
		private const string RateStateSettingName = "HasRated";

		public string AdUnitId
		{
			get { return "YOUR_AD_UNIT_ID"; }
		}

		public string AdAppId
		{
			get { return "YOUR_AD_APP_ID"; }
		}

		public bool UseAdvertising
		{
			get
			{
				return Get(() => UseAdvertising);
			}
			set
			{
				Set(() => UseAdvertising, value);
			}
		}

		public bool HasRated
		{
			get
			{
				// True only when the key exists and holds a boxed true; a missing key reads as not
				// rated.
				return IsolatedStorageSettings.ApplicationSettings.Contains(RateStateSettingName) &&
					Equals(IsolatedStorageSettings.ApplicationSettings[RateStateSettingName], true);
			}
			private set
			{
				IsolatedStorageSettings.ApplicationSettings[RateStateSettingName] = value;
			}
		}
		
		public int StartupCounter
		{
			get
			{
				if (!IsolatedStorageSettings.ApplicationSettings.Contains(CounterSettingName))
					return 0;

				return (int)IsolatedStorageSettings.ApplicationSettings[CounterSettingName];
			}
			private set
			{
				IsolatedStorageSettings.ApplicationSettings[CounterSettingName] = value;
			}
		}
	
#pragma warning disable 162
		
		public virtual async void Expose()
		{
			// Incremented on each Expose, so the stored count grows across launches and feeds the
			// rate prompt.
			StartupCounter++;

			if (AppMarketData.IsFree)
			{
				UseAdvertising = true;
			}
			else
			{
				var isTrialMode = false;

				// Guide.IsTrialMode is read on a worker task and awaited; paid builds show ads
				// only in trial.
				await Task.Factory.StartNew(() => isTrialMode = Guide.IsTrialMode);
				
				UseAdvertising = isTrialMode;
			}
			
			this[(ICommand)Context.Get("HideAdUnit")].Executed += (sender, args) =>
			{
				if (AppMarketData.IsFree)
				{
					SuggestPurchase();
				}
				else
				{
					ShowTrialBox();
				}
			};
			
			this[Context.Rate].Executed += (sender, args) =>
			{
				SuggestRate();
			};
		}

		private static void ShowTrialBox()
		{
			var title = App.Localize("TrialTitle");
			var message = App.Localize("TrialMessage");
			// Title and message are cut to 255 characters before reaching the system message box.
			var safeTitle = title.Length > 255 ? title.Substring(0, 255) : title;
			var safeMessage = message.Length > 255 ? message.Substring(0, 255) : message;
			var buttons = new[] { App.Localize("Skip"), App.Localize("Buy", "{0} ☕☕") };

			// Button 0 (Skip) is the default; only index 1 (Buy) opens the store page.
			Guide.BeginShowMessageBox(safeTitle, safeMessage, buttons, 0, MessageBoxIcon.None, 
				result =>
				{
					var index = Guide.EndShowMessageBox(result);

					if (index == 1)
						SuggestPurchase();	
				}, null);
		}

		private static void SuggestPurchase()
		{
			new MarketplaceDetailTask
			{
				ContentType = MarketplaceContentType.Applications,
				ContentIdentifier = "YOUR_MARKETPLACE_APP_ID",
			}.Show();
		}

		private void SuggestRate()
		{
			if (HasRated)
				return;

			if (!AppMarketData.IsFree)
			{
				// For paid builds a count from 1 to 6 returns without prompting; from 7 on the
				// prompt shows.
				if (StartupCounter < 7 && StartupCounter%7 != 0)
					return;
			}
			
			var title = App.Localize("RateTitle");
			var message = App.Localize("RateMessage");
			var answer = MessageBox.Show(message, title, MessageBoxButton.OKCancel);
			
			if (answer == MessageBoxResult.Cancel)
				return;

			new MarketplaceReviewTask().Show();
			
			// Set only after OK, so Cancel lets the prompt appear again on a later Rate command.
			HasRated = true;
		}
#pragma warning restore 162
	}
}
