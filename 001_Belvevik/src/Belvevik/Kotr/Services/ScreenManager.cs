using System;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using UnityEngine;

namespace Belvevik.Kotr.Services
{
    /// <summary>
    /// Struct that holds information about the screen's width, height, resolution, and whether or not fullscreen is active.
    /// </summary>
    public struct ScreenInfo
    {
        public Resolution resolution;
        public bool fullscreen;
        public int screenWidth;
        public int screenHeight;

        /// <summary>
        /// Calls Screen getters to retrieve these values dynamically.
        /// </summary>
        public void UseCurrent()
        {
            resolution = Screen.currentResolution;
            fullscreen = Screen.fullScreen;
            screenWidth = Screen.width;
            screenHeight = Screen.height;
        }

        /// <summary>
        /// Checks for equality.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(ScreenInfo other)
        {
            // Compares all four fields. A change in size, resolution or fullscreen counts as a
            // screen change.
            return other.resolution.Equals(resolution) &&
                   other.fullscreen == fullscreen &&
                   other.screenHeight == screenHeight &&
                   other.screenWidth == screenWidth;
        }
    }

    /// <summary>
    /// Manages attributes that relate to the game's screen. Contains methods for polling screen changes, and switching into and out of fullscreen.
    /// </summary>
    public class ScreenManager
    {
        private ScreenInfo _screenInfo;

        public ScreenManager()
        {
            // Captures the screen state at creation, so the first poll reports only changes made
            // after that.
            _screenInfo = new ScreenInfo();
            _screenInfo.UseCurrent();
        }

        /// <summary>
        /// Polls for any screen changes.
        /// </summary>
        public void Update()
        {
            PollScreenChange();
        }

        void PollScreenChange()
        {
            ScreenInfo screenInfo = new ScreenInfo();
            screenInfo.UseCurrent();

            if (!_screenInfo.Equals(screenInfo))
            {
                // Listeners get both the old and the new state, and the stored state is updated
                // after they run.
                Events.Screen.TriggerOnScreenSizeChange(_screenInfo, screenInfo);

                _screenInfo = screenInfo;
            }
        }

        /// <summary>
        /// Sets the screen display to fullscreen. Input is a boolean representing a binary: true for fullscreen, false for windowed.
        /// </summary>
        /// <param name="active"></param>
        public void ChangeFullscreen(bool active)
        {
            // Entering fullscreen uses the desktop's current resolution, and is skipped if
            // fullscreen is already on.
            if (active && !Screen.fullScreen)
            {
                Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
                PollScreenChange();
            }
            else if(!active)
            {
                // Windowed mode is always 1024x768, whatever size it had before. It runs even if
                // the screen is already windowed.
                Screen.SetResolution(1024, 768, false);
                // Polling right away sends the change event now rather than on the next Update.
                PollScreenChange();
            }
        }

        /// <summary>
        /// Checks if the screen needs to go into or out of fullscreen, and acts accordingly.
        /// </summary>
        public void ToggleFullscreenWithAspectRatio()
        {
            // The name suggests otherwise, but no aspect ratio is applied; this only flips the
            // current fullscreen state.
            ChangeFullscreen(!Screen.fullScreen);
        }
    }
}

namespace Belvevik.Kotr.Events
{
    class Screen
    {
        public delegate void OnScreenSizeChange(Belvevik.Kotr.Services.ScreenInfo oldScreenInfo, Belvevik.Kotr.Services.ScreenInfo newScreenInfo);
        private static OnScreenSizeChange _onScreenSizeChange;

        public static event OnScreenSizeChange OnScreenSizeChangeDelegate
        {
            add { _onScreenSizeChange += value; }
            remove { _onScreenSizeChange -= value; }
        }
        public static void TriggerOnScreenSizeChange(Belvevik.Kotr.Services.ScreenInfo oldScreenInfo, Belvevik.Kotr.Services.ScreenInfo newScreenInfo)
        {
            if (_onScreenSizeChange != null)
            {
                _onScreenSizeChange(oldScreenInfo, newScreenInfo);
            }
        }
    }
}
