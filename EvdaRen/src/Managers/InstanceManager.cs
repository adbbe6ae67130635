using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace EvdaRen.Managers
{
    /// <summary>
    /// Класс управляющий созданием и получением экземпляров представлений
    /// </summary>
    internal class InstanceManager
    {
        // инстанс управляющего экземпляром сервиса
        private static readonly Lazy<InstanceManager> _instance = new Lazy<InstanceManager>(() => new InstanceManager());
        /// <summary>
        /// The Lazy default mode runs the constructor once, even with concurrent first access.
        /// </summary>
        public static InstanceManager Instance => _instance.Value;

        /// <summary>
        /// Инстансы по типам
        /// </summary>
        private Dictionary<Type, ContentView> Instances { get; set; } = new Dictionary<Type, ContentView>();

        /// <summary>
        /// Инициализация одного объекта-синглтона, который будет знать обо всех классах
        /// </summary>
        private InstanceManager() { }

        /// <summary>
        /// Метод создаёт новый объект по переданному типу и аргументам, заменяя существующий
        /// </summary>
        public ContentView FindOrCreate(Type type, params object[] args)
        {
            // This always builds a new view, even when one of this type is already held. Only the
            // latest instance of each type stays in the dictionary.
            if (Instances.ContainsKey(type))
            {
                Instances[type] = null;
                Instances.Remove(type);
                // Dropping the old entry first lets the collector reclaim the replaced view.
                GC.Collect();
            }

            // The constructor is chosen to match args. A type that is not a ContentView gives
            // null, and null is stored.
            var instance = Activator.CreateInstance(type, args) as ContentView;
            Instances.Add(type, instance);

            return instance;
        }
    }
}
