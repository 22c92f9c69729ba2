using System;
using System.Collections.Generic;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Services.ClientConfig;

namespace Belvevik.Kotr.Services
{
    /// <summary>
    ///     Provides UI specific information for constructing interface widgets from.
    ///
    ///     The methods are helper getters for retrieving pre-processed data from the state objects or
    ///     other objects used to hold UI specific data that will make constructing or updating interface
    ///     controls easier or faster.
    /// </summary>
    public class UiModel
    {
        /// <summary>
        /// Stays null until UpdateConfig receives a non-null config.
        /// </summary>
        private ClientConfig.ClientConfig _clientConfig;

        private int _numUnreadBattleReports;

        private int _prevNumUnreadBattleReports;

        public UiModel()
        {
           ZoomLocked = false; 
        }

        public ClientConfig.ClientConfig ClientConfig
        {
            get { return _clientConfig; }
        }

        public bool ZoomLocked { get; set; }

        public int NumUnreadBattleReports
        {
            get { return _numUnreadBattleReports; }
            // Values above 10 are stored as 10, for example 14 becomes 10. Negative values are
            // stored unchanged.
            set { _numUnreadBattleReports = value <= 10 ? value : 10; }
        }

        public int PrevNumUnreadBattleReports
        {
            get { return _prevNumUnreadBattleReports; }
            set { _prevNumUnreadBattleReports = value <= 10 ? value : 10; }
        }

        /// <summary>
        ///     Used during bootstrap to initialise UI from any instantiated in-game database management class.
        /// </summary>
        public void UpdateConfig(ClientConfig.ClientConfig config)
        {
            // A null config is ignored, so an earlier config stays in place.
            if (config != null)
            {
                _clientConfig = config;
            }
        }

        /// <summary>
        ///     Returns a client specific union of district name and district configuration file
        ///     for use in any UI elements that need to present UI district information
        /// </summary>
        public List<DistrictConfig> GetUiDistricts()
        {
            if (_clientConfig == null)
            {
                throw new InvalidOperationException("Client config has not been loaded yet, have assets been loaded?");
            }

            if (_clientConfig.Districts == null)
            {
                throw new System.InvalidOperationException("Districts UI model has not been initialised.");
            }

            // Returns a new list, so callers can change it without touching the config dictionary.
            return new List<DistrictConfig>(_clientConfig.Districts.Values);
        }

        /// <summary>
        ///     Returns the correct district based on district name (string literal)
        /// </summary>
        /// <param name="name">District name in string literal format</param>
        /// <exception cref="ArgumentException">Thrown if the district name does not match any known district</exception>
        /// <returns></returns>
        public DistrictConfig GetDistrictByName(string name)
        {
            // Throws NullReferenceException for a null name, and also for a config or district map
            // that has not been loaded, since neither is checked here.
            if (name.Equals("DEFENCES"))
            {
                // there is a typo in the district name used by the client to refer to defences,
                // for backwards compat, and also to support both spellings 'defences' and
                // 'defenses', we use the client district name here
                name = "DEFENSES";
            }

            if (!_clientConfig.Districts.ContainsKey(name))
            {
                throw new ArgumentException(string.Format("Error getting district config, {0} is not a valid district name", name));
            }

            return _clientConfig.Districts[name];
        }
    }
}
