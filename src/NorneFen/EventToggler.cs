/*
 * Shows or hides a Toggler when events of type T arrive through the EventManagerBase<T> singleton.
 * On initialization, ToggleOn is registered for each entry in showEvents and ToggleOff for each
 * entry in hideEvents. OnDestroy removes those same delegates, so the two lists must not change in
 * between. Each event's argument is stored as instigator before toggling, and show events can be
 * filtered against the argument string.
 */
using UnityEngine;
using System;


namespace NorneFen
{
    public class EventToggler<T> : Toggler
    {
        public T[] showEvents = new T[0];
        public T[] hideEvents = new T[0];
        /// <summary>
        /// Optional filter: when non-empty, it is converted to the runtime type of each show
        /// event's argument and must compare equal for the toggler to show.
        /// </summary>
        public string argument;

        public EventToggler()
        {
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // Handlers are registered only in play mode and only when the manager instance exists;
            // otherwise no events ever reach this toggler.
            if (Application.isPlaying && ManagerBase<EventManagerBase<T>>.instance)
            {
                foreach (T eventType in showEvents)
                {
                    ManagerBase<EventManagerBase<T>>.instance.RegisterHandler(eventType, ToggleOn);
                }

                foreach (T eventType in hideEvents)
                {
                    ManagerBase<EventManagerBase<T>>.instance.RegisterHandler(eventType, ToggleOff);
                }
            }
        }

        private void OnDestroy()
        {
            if (Application.isPlaying && ManagerBase<EventManagerBase<T>>.instance)
            {
                foreach (T eventType in showEvents)
                {
                    ManagerBase<EventManagerBase<T>>.instance.UnregisterHandler(eventType, ToggleOn);
                }

                foreach (T eventType in hideEvents)
                {
                    ManagerBase<EventManagerBase<T>>.instance.UnregisterHandler(eventType, ToggleOff);
                }
            }
        }

        private void ToggleOn(T eventType, object arg)
        {
            if (arg != null)
            {
                Type argType = arg.GetType();
                try
                {
                    // The filter applies only when argument is set and the event argument
                    // implements IComparable. For example, argument "3" with an int argument 3
                    // passes, while 4 returns without toggling.
                    if (!String.IsNullOrEmpty(argument) && argType.GetInterface("IComparable") != null)
                    { 
                        IComparable instigatorArg = arg as IComparable;
                        IComparable argumentValue = (IComparable)Convert.ChangeType(argument, argType);

                        if (instigatorArg.CompareTo(argumentValue) != 0)
                        {
                            return;
                        }
                    }
                }
                catch (Exception)
                {
                    // A failed conversion, such as "abc" to int, is logged and the event is not
                    // filtered out, so the toggler still shows.
                    Logger.LogError("EventToggler.ToggleOn() error : '" + name + "' / '" + argument + "' can't change to type '" + argType.ToString() + "' !!!");
                }
            }

            // Stored before Toggle so that a controller handling the toggle can read the
            // triggering argument.
            instigator = arg;

            Toggle(true);
        }

        private void ToggleOff(T eventType, object arg)
        {
            instigator = arg;

            Toggle(false);
        }
    }
}
