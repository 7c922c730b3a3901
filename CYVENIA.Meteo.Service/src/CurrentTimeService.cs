using System;
using System.Timers;

namespace CYVENIA.Meteo.Service
{
    /// <summary>Предоставляет сервис для определения текущего времени.</summary>
    public class CurrentTimeService
    {
        /// <summary> Таймер для определения времени.</summary>
        static Timer _timer;

        /// <summary>Делегат, определяет метод для добавления события для таймера.</summary>
        public static Action<DateTime> SetTime;

        /// <summary>Запускает таймер.</summary>
        public static void Start()
        {
            // System.Timers fires about every 1000 ms on a thread-pool thread, so SetTime handlers
            // run off the UI thread.
            _timer = new Timer(1000);
            _timer.Elapsed += _timer_Elapsed;
            _timer.Start();
        }

        /// <summary>Останавливает таймер.</summary>
        public static void Stop()
        {
            // Start must have been called first, or _timer is null.
            _timer.Stop();
            _timer.Elapsed -= _timer_Elapsed;
        }

        private static void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // With no handler set, ticks do nothing.
            if(SetTime != null)
            {
                SetTime(DateTime.Now);
            }
        }
    }
}
