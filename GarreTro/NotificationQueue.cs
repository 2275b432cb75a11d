/*
 * Holds two lists of callbacks and runs them in registration order, priority list first, whenever
 * Notify is called. The generic queue also stores a value and notifies only when an assignment
 * changes it. NotificationQueuePtr starts from new T() and can reset to a fresh instance.
 */
using System;
using System.Collections.Generic;

namespace GarreTro
{
    public class NotificationQueue
    {
        private List<Action> m_actions = new List<Action>();
        private List<Action> m_priorityActions = new List<Action>();

        public void Notify()
        {
            // First priority subscribers (get notified first)
            foreach( Action act in m_priorityActions )
            {
                act();
            }
            
            // Second priority susbscribers 
            foreach( Action act in m_actions )
            {
                act();
            }
        }

        public void Register(Action action)
        {
            // Delegate equality decides duplicates, so the same method on the same target is added
            // once per list. A delegate placed in both lists runs twice per Notify.
            if (!m_actions.Contains(action))
                m_actions.Add(action);
        }

        public void RegisterPriority(Action action)
        {
            if (!m_priorityActions.Contains(action))
                m_priorityActions.Add(action);
        }
    }

    public class NotificationQueue<T>
    {
        private List<Action<T>> m_actions = new List<Action<T>>();
        private List<Action<T>> m_priorityActions = new List<Action<T>>();

        private T m_value;

        public void Notify( T value )
        {
            // First priority subscribers (get notified first)
            foreach( Action<T> act in m_priorityActions )
            {
                act( value );
            }

            // Second priority susbscribers 
            foreach( Action<T> act in m_actions )
            {
                act( value );
            }
        }

        public void Register( Action<T> action )
        {
            if( !m_actions.Contains( action ) )
                m_actions.Add( action );
        }

        public void RegisterPriority( Action<T> action )
        {
            if( !m_priorityActions.Contains( action ) )
                m_priorityActions.Add( action );
        }

        public T Value
        {
            get { return m_value; }
            set
            {
                // Assigning an equal value does nothing. m_value is updated before Notify, so a
                // callback that reads Value already sees the new value.
                if( !EqualityComparer<T>.Default.Equals( m_value, value ) )
                {
                    m_value = value;
                    Notify( value );
                }
            }
        }
    }

    public class NotificationQueuePtr<T> : NotificationQueue<T> where T : new()
    {
        public NotificationQueuePtr()
        {
            Reset();
        }

        public void Reset()
        {
            // For a class T with default reference equality, every Reset stores a new instance and
            // so notifies all subscribers.
            Value = new T();
        }
    }
}
