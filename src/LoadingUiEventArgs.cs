/*
 * Reports loading progress and whether the main UI has finished loading, as a pooled framework
 * event that subscribers match by EventId.
 */
using System;
using GameFramework;
using GameFramework.Event;

namespace PrivoNix
{
    public class LoadingUiEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(LoadingUiEventArgs).GetHashCode();

        public override int Id
        {
            get
            {
                return EventId;
            }
        }


        /// <summary>
        /// Private setters leave Create as the only place these values are filled, and the code
        /// puts no range on Progress.
        /// </summary>
        public float Progress { get; private set; }
        public bool MainUiLoaded { get; private set; }


        public static LoadingUiEventArgs Create(float progress,bool mainuiLoaded)
        {
            LoadingUiEventArgs loadingUiEventArgs = ReferencePool.Acquire<LoadingUiEventArgs>();
            loadingUiEventArgs.Progress = progress;
            loadingUiEventArgs.MainUiLoaded = mainuiLoaded;
            
            return loadingUiEventArgs;
        }

        public override void Clear()
        {

        }
    }
}
