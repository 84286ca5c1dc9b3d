/*
 * A toggle button that runs one dictation session each time it is checked. Checking stops the
 * background recognizer, starts dictation, and launches a timer task that polls the recognizer and
 * unchecks the button after a result or a timeout. Recognized text goes to ReturnText, while State
 * and IsRecognizing follow the session. Unchecking, by the user or by the timer, stops dictation,
 * resumes background recognition and resets the state. Changes from the worker thread reach the
 * control through the dispatcher captured in the static constructor.
 */
using Talrerio.Platform.Input.SpeechRecognition;
using Talrerio.Platform.Input.SpeechRecognition.Service;
using ZalnoBex.UI.Framework.Events;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace ZalnoBex.UI.Framework.UserControls
{
	public class VoiceToggleButton : ToggleButton
	{
		public static readonly DependencyProperty DefaultImageProperty;

		public static readonly DependencyProperty RecordingImageProperty;

		public static readonly DependencyProperty RecognizingImageProperty;

		public static readonly DependencyProperty ReturnTextProperty;

		public static readonly DependencyProperty IsRecognizingProperty;

		public static readonly DependencyProperty CanCheckProperty;

		public static readonly DependencyProperty TimeOutInSecondsProperty;

		public static readonly DependencyProperty StateProperty;

		/// <summary>
		/// Dispatcher of the thread that ran the static constructor; every background update is
		/// posted through it at Input priority.
		/// </summary>
		protected static readonly Dispatcher mainThreadDispatcher;

		/// <summary>
		/// Set on the UI thread when text is recognized; the polling loop ends as soon as it is
		/// true.
		/// </summary>
		private bool hasVoiceBack;

		private Task timer;

		private CancellationTokenSource tokenSource;

		private CancellationToken token;

		public ImageSource DefaultImage
		{
			get
			{
				return (ImageSource)GetValue(DefaultImageProperty);
			}
			set
			{
				SetValue(DefaultImageProperty, value);
			}
		}

		public ImageSource RecordingImage
		{
			get
			{
				return (ImageSource)GetValue(RecordingImageProperty);
			}
			set
			{
				SetValue(RecordingImageProperty, value);
			}
		}

		public ImageSource RecognizingImage
		{
			get
			{
				return (ImageSource)GetValue(RecognizingImageProperty);
			}
			set
			{
				SetValue(RecognizingImageProperty, value);
			}
		}

		public string ReturnText
		{
			get
			{
				return (string)GetValue(ReturnTextProperty);
			}
			set
			{
				SetValue(ReturnTextProperty, value);
			}
		}

		public bool IsRecognizing
		{
			get
			{
				return (bool)GetValue(IsRecognizingProperty);
			}
			set
			{
				SetValue(IsRecognizingProperty, value);
			}
		}

		public bool CanCheck
		{
			get
			{
				return (bool)GetValue(CanCheckProperty);
			}
			set
			{
				SetValue(CanCheckProperty, value);
			}
		}

		public int TimeOutInSeconds
		{
			get
			{
				return (int)GetValue(TimeOutInSecondsProperty);
			}
			set
			{
				SetValue(TimeOutInSecondsProperty, value);
			}
		}

		public VoiceButtonState State
		{
			get
			{
				return (VoiceButtonState)GetValue(StateProperty);
			}
			set
			{
				SetValue(StateProperty, value);
			}
		}

		/// <summary>
		/// Defaults are TimeOutInSeconds 5, State Normal, and false for CanCheck and IsRecognizing.
		/// The DefaultStyleKey override makes the control use a style keyed by its own type.
		/// </summary>
		static VoiceToggleButton()
		{
			DefaultImageProperty = DependencyProperty.Register("DefaultImage", typeof(ImageSource), typeof(VoiceToggleButton), new UIPropertyMetadata(null));
			RecordingImageProperty = DependencyProperty.Register("RecordingImage", typeof(ImageSource), typeof(VoiceToggleButton), new UIPropertyMetadata(null));
			RecognizingImageProperty = DependencyProperty.Register("RecognizingImage", typeof(ImageSource), typeof(VoiceToggleButton), new UIPropertyMetadata(null));
			ReturnTextProperty = DependencyProperty.Register("ReturnText", typeof(string), typeof(VoiceToggleButton), new UIPropertyMetadata(null));
			IsRecognizingProperty = DependencyProperty.Register("IsRecognizing", typeof(bool), typeof(VoiceToggleButton), new UIPropertyMetadata(false));
			CanCheckProperty = DependencyProperty.Register("CanCheck", typeof(bool), typeof(VoiceToggleButton), new UIPropertyMetadata(false));
			TimeOutInSecondsProperty = DependencyProperty.Register("TimeOutInSeconds", typeof(int), typeof(VoiceToggleButton), new UIPropertyMetadata(5));
			StateProperty = DependencyProperty.Register("State", typeof(VoiceButtonState), typeof(VoiceToggleButton), new UIPropertyMetadata(VoiceButtonState.Normal));
			mainThreadDispatcher = Dispatcher.CurrentDispatcher;
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(VoiceToggleButton), new FrameworkPropertyMetadata(typeof(VoiceToggleButton)));
		}

		/// <summary>
		/// Base is not called, so the Checked routed event is not raised; OnUnchecked below does
		/// the same.
		/// </summary>
		protected override void OnChecked(RoutedEventArgs e)
		{
			StartVoiceControl();
			e.Handled = true;
		}

		protected override void OnUnchecked(RoutedEventArgs e)
		{
			EndVoiceControl();
			e.Handled = true;
		}

		/// <summary>
		/// If dictation is already listening, CanCheck is set false before IsChecked is cleared.
		/// The resulting OnUnchecked then resets the display without stopping the other session's
		/// dictation.
		/// </summary>
		private void StartVoiceControl()
		{
			bool canStart = !SpeechRecognitionService.Instance.IsDictationRecognizerListening;
			CanCheck = canStart;
			if (!canStart)
			{
				base.IsChecked = false;
			}
			if (canStart)
			{
				State = VoiceButtonState.Listening;
				// A new token source for each session lets EndVoiceControl cancel only this
				// session's timer.
				tokenSource = new CancellationTokenSource();
				token = tokenSource.Token;
				hasVoiceBack = false;
				SpeechRecognitionService.Instance.StopBackgroundRecognizer();
				SpeechRecognitionService.Instance.StartDictation(VoiceRecognizedEventHandler);
				StartTimer(TimeSpan.FromSeconds(TimeOutInSeconds));
			}
		}

		/// <summary>
		/// The token is copied locally, so the queued uncheck tests this session's token even after
		/// a new session replaces the field. Cancellation ends in the empty catch and leaves the
		/// button checked.
		/// </summary>
		private void StartTimer(TimeSpan timeout)
		{
			CancellationToken timerToken = token;
			timer = Task.Factory.StartNew(delegate
			{
				try
				{
					WaitForSuccessOrTimeout(timeout);
					timerToken.ThrowIfCancellationRequested();
					mainThreadDispatcher.BeginInvoke(new Action(delegate
					{
						if (!timerToken.IsCancellationRequested)
						{
							base.IsChecked = false;
						}
					}), DispatcherPriority.Input);
				}
				catch (OperationCanceledException)
				{
				}
			}, token);
		}

		/// <summary>
		/// Polls every 10 ms and adds each measured step to elapsed, until text arrives or the
		/// timeout passes; the default 5 s allows at most about 500 polls. Each change in the
		/// recognizer's processing flag is posted to IsRecognizing together with State Recognizing.
		/// </summary>
		private void WaitForSuccessOrTimeout(TimeSpan timeSpan)
		{
			long elapsed = 0L;
			bool recognizing = false;
			// This initial read is posted without waiting, so the first comparisons may still see
			// false.
			mainThreadDispatcher.BeginInvoke(new Action(delegate
			{
				recognizing = IsRecognizing;
			}), DispatcherPriority.Input);
			while (!hasVoiceBack && elapsed < timeSpan.TotalMilliseconds)
			{
				token.ThrowIfCancellationRequested();
				Stopwatch stopwatch = new Stopwatch();
				stopwatch.Start();
				Thread.Sleep(10);
				bool isDictationRecognizerProcessing = SpeechRecognitionService.Instance.IsDictationRecognizerProcessing;
				if (recognizing != isDictationRecognizerProcessing)
				{
					recognizing = isDictationRecognizerProcessing;
					mainThreadDispatcher.BeginInvoke(new Action(delegate
					{
						IsRecognizing = recognizing;
						State = VoiceButtonState.Recognizing;
					}), DispatcherPriority.Input);
				}
				stopwatch.Stop();
				elapsed += stopwatch.ElapsedMilliseconds;
			}
			// When no text came back, NothingHeard is shown for one more second before the caller
			// unchecks the button.
			if (!hasVoiceBack)
			{
				mainThreadDispatcher.BeginInvoke(new Action(delegate
				{
					State = VoiceButtonState.NothingHeard;
				}), DispatcherPriority.Input);
				WaitForTimeout(TimeSpan.FromSeconds(1.0));
			}
		}

		/// <summary>
		/// Sleeps in 100 ms steps, so one second takes ten sleeps; it does not check the token.
		/// </summary>
		private void WaitForTimeout(TimeSpan timeSpan)
		{
			for (long elapsed = 0L; elapsed < timeSpan.TotalMilliseconds; elapsed += 100L)
			{
				Thread.Sleep(100);
			}
		}

		/// <summary>
		/// Stops dictation, resumes background recognition and cancels a running timer only when
		/// CanCheck shows this button started the session.
		/// </summary>
		private void EndVoiceControl()
		{
			if (CanCheck)
			{
				SpeechRecognitionService.Instance.StopDictation();
				SpeechRecognitionService.Instance.ResumeBackgroundRecognizer();
				if (timer != null && timer.Status == TaskStatus.Running)
				{
					tokenSource.Cancel();
				}
			}
			CanCheck = false;
			IsRecognizing = false;
			State = VoiceButtonState.Normal;
		}

		/// <summary>
		/// Runs on the UI thread. It marks that voice came back, which ends the polling loop, and
		/// stores the text with every period removed and then trimmed, so " 3.5 volts." becomes "35
		/// volts".
		/// </summary>
		private void VoiceRecognizedEventHandler(object sender, InputEventArgs args)
		{
			mainThreadDispatcher.BeginInvoke(new Action(delegate
			{
				VoiceRecognitionEventArgs recognitionArgs = args as VoiceRecognitionEventArgs;
				hasVoiceBack = true;
				ReturnText = recognitionArgs.RecognizedText.Replace(".", "").Trim();
			}), DispatcherPriority.Input);
		}
	}
}
