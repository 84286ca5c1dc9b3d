using System;
using System.Collections.Generic;
using System.Globalization;
using System.Speech.Recognition;
using System.Windows.Input;

namespace Talrerio.Platform.Input.SpeechRecognition
{
    /// <summary>
    /// Text heard by a recognizer.
    /// </summary>
    public class VoiceRecognitionEventArgs : InputEventArgs
    {
        public string RecognizedText { get; }

        public VoiceRecognitionEventArgs(string recognizedText) : base(null, Environment.TickCount)
        {
            RecognizedText = recognizedText;
        }
    }

    /// <summary>
    /// A speech recognizer for one language on the default microphone, built over the framework's
    /// System.Speech.Recognition engine: either free dictation or a fixed list of phrases.
    /// Initializing throws when no recognizer is installed for the language.
    /// </summary>
    public class WinRTSpeechRecognizer : IDisposable
    {
        private SpeechRecognitionEngine engine;

        public event EventHandler<InputEventArgs> Recognized;

        public bool IsListening { get; private set; }

        /// <summary>
        /// True from the moment speech is heard until it is recognized or rejected.
        /// </summary>
        public bool IsProcessing { get; private set; }

        public void InitializeDictationRecognizer(string language)
        {
            Initialize(language, new DictationGrammar());
        }

        public void InitializeCommandRecognizer(string language, IEnumerable<string> phrases)
        {
            Initialize(language, new Grammar(new GrammarBuilder(new Choices(new List<string>(phrases).ToArray())) { Culture = new CultureInfo(language) }));
        }

        private void Initialize(string language, Grammar grammar)
        {
            Dispose();
            engine = new SpeechRecognitionEngine(new CultureInfo(language));
            engine.LoadGrammar(grammar);
            engine.SetInputToDefaultAudioDevice();
            engine.SpeechDetected += (s, e) => IsProcessing = true;
            engine.SpeechRecognitionRejected += (s, e) => IsProcessing = false;
            engine.SpeechRecognized += (s, e) =>
            {
                IsProcessing = false;
                Recognized?.Invoke(this, new VoiceRecognitionEventArgs(e.Result.Text));
            };
            engine.RecognizeCompleted += (s, e) => IsListening = IsProcessing = false;
        }

        /// <summary>
        /// Listens for one phrase, or until stopped when continuous.
        /// </summary>
        public void StartListening(bool continuous)
        {
            engine.RecognizeAsync(continuous ? RecognizeMode.Multiple : RecognizeMode.Single);
            IsListening = true;
        }

        public void StopListening()
        {
            if (IsListening)
            {
                engine.RecognizeAsyncCancel();
            }
            IsListening = IsProcessing = false;
        }

        public void Dispose()
        {
            if (engine != null)
            {
                StopListening();
                engine.Dispose();
                engine = null;
            }
        }
    }
}
