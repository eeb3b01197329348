using System;

using PrineFen.Foundation;

namespace BelriTra
{
    /// <summary>
    /// Debug mode is fixed at start; the chosen server persists in user settings.
    /// </summary>
    internal class GameSettings : IGameSettings
    {
        private const string _serverIdValueName = "GameInfo.ServerId";

        private readonly IUserSettings _userSettings;
        private readonly bool _debugMode;

        public GameSettings(IUserSettings userSettings, bool debugMode)
        {
            _userSettings = userSettings;
            _debugMode = debugMode;
        }

        public event EventHandler ServerIdChanged;

        public bool IsDebugMode => _debugMode;

        public ServerId ServerId
        {
            // Production until a server has been chosen.
            get { int value; return _userSettings.GetValue(_serverIdValueName, out value) ? (ServerId)value : ServerId.Production; }
            set
            {
                _userSettings.SetValue(_serverIdValueName, (int)value);
                ServerIdChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
