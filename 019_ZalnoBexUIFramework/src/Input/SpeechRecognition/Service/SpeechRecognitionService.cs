using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace Talrerio.Platform.Input.SpeechRecognition.Service
{
    /// <summary>
    /// Holds the voice commands (phrase per group and binding) and runs two recognizers in
    /// Language: a background one that executes the command registered for a heard phrase, and a
    /// one-phrase dictation for text input, during which the background one is paused.
    /// </summary>
    public class SpeechRecognitionService
    {
        public static SpeechRecognitionService Instance { get; } = new SpeechRecognitionService();

        private readonly Dictionary<string, ICommand> commands = new Dictionary<string, ICommand>();
        private WinRTSpeechRecognizer commandRecognizer;
        private WinRTSpeechRecognizer dictationRecognizer;
        private bool isEnabled;

        private SpeechRecognitionService()
        {
            Language = Thread.CurrentThread.CurrentUICulture.Name;
        }

        public string Language { get; set; }

        /// <summary>
        /// Group id, then binding name, then the phrase that runs it.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> CommandDictionary { get; set; }

        /// <summary>
        /// Turning it off stops the background recognizer.
        /// </summary>
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                if (!isEnabled)
                {
                    StopBackgroundRecognizer();
                }
            }
        }

        public bool IsCommandRecognizerListening => commandRecognizer != null && commandRecognizer.IsListening;

        public bool IsDictationRecognizerListening => dictationRecognizer != null && dictationRecognizer.IsListening;

        public bool IsDictationRecognizerProcessing => dictationRecognizer != null && dictationRecognizer.IsProcessing;

        public void RegisterCommand(ICommand command, string groupName, string bindingName)
        {
            commands[groupName + "/" + bindingName] = command;
        }

        public string GetCommandString(string groupName, string bindingName)
        {
            return CommandDictionary[groupName][bindingName];
        }

        /// <summary>
        /// Sets the phrase of a binding; a running background recognizer restarts with it.
        /// </summary>
        public void UpdateVoiceCommand(string groupName, string bindingName, string value)
        {
            if (CommandDictionary == null || !CommandDictionary.ContainsKey(groupName))
            {
                return;
            }
            CommandDictionary[groupName][bindingName] = value;
            if (IsCommandRecognizerListening)
            {
                StartBackgroundRecognizer();
            }
        }

        /// <summary>
        /// Listens for the phrases of the registered commands until stopped.
        /// </summary>
        public void StartBackgroundRecognizer()
        {
            StopBackgroundRecognizer();
            var phrases = (CommandDictionary ?? new Dictionary<string, Dictionary<string, string>>())
                .SelectMany(g => g.Value.Where(b => commands.ContainsKey(g.Key + "/" + b.Key) && !string.IsNullOrEmpty(b.Value)))
                .Select(b => b.Value).Distinct().ToList();
            if (!IsEnabled || phrases.Count == 0)
            {
                return;
            }
            commandRecognizer = new WinRTSpeechRecognizer();
            commandRecognizer.InitializeCommandRecognizer(Language, phrases);
            commandRecognizer.Recognized += OnCommandRecognized;
            commandRecognizer.StartListening(true);
        }

        public void StopBackgroundRecognizer()
        {
            commandRecognizer?.Dispose();
            commandRecognizer = null;
        }

        public void ResumeBackgroundRecognizer()
        {
            if (IsEnabled && !IsCommandRecognizerListening)
            {
                StartBackgroundRecognizer();
            }
        }

        /// <summary>
        /// Listens for one phrase of free speech and hands it to handler.
        /// </summary>
        public void StartDictation(EventHandler<InputEventArgs> handler)
        {
            StopDictation();
            dictationRecognizer = new WinRTSpeechRecognizer();
            dictationRecognizer.InitializeDictationRecognizer(Language);
            dictationRecognizer.Recognized += handler;
            dictationRecognizer.StartListening(false);
        }

        public void StopDictation()
        {
            dictationRecognizer?.Dispose();
            dictationRecognizer = null;
        }

        private void OnCommandRecognized(object sender, InputEventArgs e)
        {
            string text = ((VoiceRecognitionEventArgs)e).RecognizedText;
            foreach (var group in CommandDictionary)
            {
                foreach (var binding in group.Value.Where(b => string.Equals(b.Value, text, StringComparison.OrdinalIgnoreCase)))
                {
                    ICommand command;
                    if (commands.TryGetValue(group.Key + "/" + binding.Key, out command))
                    {
                        Action run = () => { if (command.CanExecute(null)) command.Execute(null); };
                        if (Application.Current != null) Application.Current.Dispatcher.BeginInvoke(run); else run();
                    }
                }
            }
        }
    }
}
