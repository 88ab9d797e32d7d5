/*
 * Holds user preferences that are saved through their data contract on a background task whenever
 * a property changes. Expose finds the language types, restores the saved language by name, and
 * SetLanguage switches the localization source and renames the song sets.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.Serialization;
using ActivePlayer.Languages;
using ActivePlayer.Models;
using Aero;
using static Aero.Unity;
using Application = System.Windows.Application;
using System.Threading.Tasks;

namespace ActivePlayer.ViewModels
{
	[DataContract]
	public class SettingsViewModel : ContextObject, IExposable
	{
#pragma warning disable 169
		[DataMember]
		public bool ShowSystemTray
		{
			get { return Get(() => ShowSystemTray); }
			set { Set(() => ShowSystemTray, value); }
		}

		[DataMember]
		public bool ResumeWhenClosed
		{
			// Unset values fall back to the second argument: resume on, both set sizes 30.
			get { return Get(() => ResumeWhenClosed, true); }
			set { Set(() => ResumeWhenClosed, value); }
		}

		[DataMember]
		public int TopSetSize
		{
			get { return Get(() => TopSetSize, 30); }
			set { Set(() => TopSetSize, value); }
		}

		[DataMember]
		public int RecentSetSize
		{
			get { return Get(() => RecentSetSize, 30); }
			set { Set(() => RecentSetSize, value); }
		}

		[DataMember]
		public string LanguageName { get; set; }

		public Type Language
		{
			// Only LanguageName is a data member, so the language is persisted by type name and
			// rebuilt in Expose.
			get { return Get(() => Language, typeof(English)); }
			set { Set(() => Language, value); }
		}
#pragma warning restore 169

		public List<Type> Languages { get; set; }
		
		public virtual void Expose()
		{
			// Any type whose full name starts with the languages namespace counts as a language.
			Languages = Assembly.GetExecutingAssembly().GetTypes().Where(t => t.FullName.StartsWith("ActivePlayer.Languages")).ToList();
			Languages.Sort((a, b) => String.CompareOrdinal(a.Name, b.Name));
			
			this[() => Language].PropertyChanged += (sender, args) => SetLanguage(Language);
			
			// Null when no name matches, leaving SetLanguage to choose a fallback.
			Language = Languages.FirstOrDefault(l => l.Name == LanguageName);

			RaisePropertyChanged(() => Language);

			// Attached after the startup assignment, so restoring the language is not snapshotted
			// here.
			PropertyChanged += async (sender, args) =>
			{
				await Task.Factory.StartNew(() => ContractFactory.Snapshot(this));
			};
		}

		private void SetLanguage(Type language)
		{
			var culture = CultureInfo.CurrentUICulture;

			// Fallback order: given type, stored name, first word of the UI culture's English
			// name, then English; "German (Germany)" tries a type named German.
			language = language 
				?? Languages.FirstOrDefault(l => l.Name == LanguageName) 
				?? Languages.FirstOrDefault(l => l.Name == culture.EnglishName.Split()[0])
				?? typeof(English);

			// Each language type needs a public static ResourceManager property, read by
			// reflection.
			var manager = language.GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.Public).GetValue(null, null);

			((AResourceWrap<string, CultureInfo, ResourceManager>)LocalizationSource.Wrap).ActiveManager = manager as System.Resources.ResourceManager;
			LanguageName = language.Name;

			var songViewModel = Store.Get<SongViewModel>();

			// Sets may not exist yet; when they do, indexes 0 to 2 must be present.
			if (songViewModel.SongSets == null)
				return;

			songViewModel.SongSets[0].Name = App.Localize("Library");
			songViewModel.SongSets[1].Name = App.Localize("Top");
			songViewModel.SongSets[2].Name = App.Localize("Recent");
		}
	}
}
