/*
 * Dispatches random events: StartEvent maps an Event value to that event's Start method and does
 * nothing while another event holds the shared flag.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using System;
using System.Windows.Forms;

namespace Spiderman
{
    public class RandomEventController : Script
    {

        /// <summary>
        /// Set to true by RE_Hostage.Start and to false by its Cleanup, which keeps events to one
        /// at a time.
        /// </summary>
        public static bool isEventInProgress = false;

        private enum Event
        {
            Hostage
        }

        public RandomEventController()
        {
            Tick += OnTick;
            KeyDown += OnKeyDown;
        }

        private static void OnTick(object sender, EventArgs e)
        {
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            
        }

        private static void StartEvent(Event eventType)
        {
            if (isEventInProgress) return;
            switch (eventType)
            {
                case Event.Hostage:
                    RE_Hostage.Start();
                    break;
            }
        }

    }
}
