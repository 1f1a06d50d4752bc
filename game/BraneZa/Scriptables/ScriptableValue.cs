using System;
using System.Collections.Generic;
using UnityEngine;

namespace BraneZa.Scriptables
{
    /// <summary>
    /// A value kept in a shared asset. Setting a different value raises OnValueUpdated with the
    /// asset; setting the same value raises nothing.
    /// </summary>
    public abstract class ScriptableValue<T> : ScriptableObject
    {
        [SerializeField] private T _value;

        public event Action<ScriptableValue<T>> OnValueUpdated;

        public T Value
        {
            get { return _value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value)) return;
                _value = value;
                OnValueUpdated?.Invoke(this);
            }
        }

        public static implicit operator T(ScriptableValue<T> scriptableValue)
        {
            return scriptableValue.Value;
        }
    }
}
