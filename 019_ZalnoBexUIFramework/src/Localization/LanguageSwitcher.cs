using log4net;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows;
using Talrerio.Platform.Input.SpeechRecognition;
using WPFLocalizeExtension.Engine;

namespace ZalnoBex.UI.Framework.Localization
{
	/// <summary>
	/// Switches the application language and keeps an en-US lookup of the merged resource dictionaries.
	/// </summary>
	public class LanguageSwitcher
	{
		/// <summary>
		/// Singleton instance
		/// </summary>
		private static LanguageSwitcher instance = null;
		/// <summary>
		/// Locking object for thread-safe singleton
		/// </summary>
		private static readonly object padlock = new object();
		/// <summary>
		/// Access the singleton instance.
		/// </summary>
		public static LanguageSwitcher Instance
		{
			get
			{
				if (instance == null)
				{
					lock (padlock)
					{
						if (instance == null)
						{
							instance = new LanguageSwitcher();
						}
					}
				}

				return instance;
			}
		}

		/// <summary>
		/// If you need update UI Control language after client language change please register
		/// </summary>
		public event LanguageChangedEventHandler LanguageChanged;

		private readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Builds the en-US lookup before the first ChangeLanguage, so it needs Application.Current
		/// to exist with its dictionaries merged.
		/// </summary>
		private LanguageSwitcher()
		{
			InitEnglishStringLookup();
			// Throws if DefaultThreadCurrentCulture is still null, since nothing here assigns it
			// before this call.
			ChangeLanguage(CultureInfo.DefaultThreadCurrentCulture.Name);
		}

		internal ResourceDictionary enResources;
		/// <summary>
		/// Initializes an en-US resource lookup from the application's merged resource dictionaries.
		/// </summary>
		private void InitEnglishStringLookup()
		{
			// Reloading each merged dictionary by Source under en-US yields English copies,
			// whatever language is active later.
			var enUS = new CultureInfo("en-US");
			//cache the current culture info
			var currentThreadCulture = Thread.CurrentThread.CurrentCulture;
			var currentThreadUICulture = Thread.CurrentThread.CurrentUICulture;
			//set a temporary global culture. 
			//Note: this can only work if the app is single-threaded (code is executed in the UI thread).
			Thread.CurrentThread.CurrentCulture = enUS;
			Thread.CurrentThread.CurrentUICulture = enUS;

			//dynamically locating ResourceDictionary.xaml files
			var uriList = new List<Uri>();
			// Dictionaries merged in code without a Source add a null Uri here.
			foreach (ResourceDictionary dict in System.Windows.Application.Current.Resources.MergedDictionaries)
			{
				uriList.Add(dict.Source);
			}

			var dictionary = new ResourceDictionary();
			foreach (var uri in uriList)
			{
				var rd = new ResourceDictionary();
				rd.Source = uri;
				dictionary.MergedDictionaries.Add(rd);
			}

			//restore the cached thread culture
			Thread.CurrentThread.CurrentCulture = currentThreadCulture;
			Thread.CurrentThread.CurrentUICulture = currentThreadUICulture;

			enResources = dictionary;
		}

		/// <summary>
		/// Changes the language of the app and notifies the registered listeners
		/// </summary>
		/// <param name="language"></param>
		public void ChangeLanguage(string language)
		{
			// Sets the extension's culture first, then the framework cultures, and only then
			// notifies listeners, so handlers read the new culture.
			LocalizeDictionary.Instance.SetCurrentThreadCulture = true;
			// An unknown culture name throws here, before any listener is notified.
			LocalizeDictionary.Instance.Culture = new CultureInfo(language);
			LoadLanguageResources(language);
			LanguageChanged?.Invoke();

		}

		/// <summary>
		/// Returns the current culture language
		/// </summary>
		/// <returns></returns>
		public string GetCurrentLanguage()
		{
			// Reads the process default set in LoadLanguageResources, not the calling thread's
			// culture.
			return CultureInfo.DefaultThreadCurrentCulture.Name;
		}

		/// <summary>
		/// Sets the default thread culture and the current UI culture to the given language.
		/// </summary>
		/// <param name="language"></param>
		private void LoadLanguageResources(string language)
		{
			var culture = new CultureInfo(language);
			CultureInfo.DefaultThreadCurrentCulture = culture;
			Thread.CurrentThread.CurrentUICulture = culture;

		}

		/// <summary>
		/// Checks whether a dictation recognizer can be initialized for the given language
		/// </summary>
		/// <returns></returns>
		private bool IsWinRTSpeechRecognizeSupported(string language)
		{
			// A failure to initialise counts as unsupported; the exception is only logged.
			try
			{
				var recognizer = new WinRTSpeechRecognizer();
				recognizer.InitializeDictationRecognizer(language);
				recognizer.Dispose();
				return true;
			}
			catch (Exception ex)
			{
				Logger.Info($"Exception {ex}");
				return false;
			}


		}
	}
}
