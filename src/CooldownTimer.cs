/*
 * Provides a flag that stays raised for a fixed number of milliseconds after Start is called.
 * Start sets IsInCooldown and schedules a one-shot System.Threading.Timer whose callback clears
 * the flag and disposes that timer; the shared static instance uses 5000 ms.
 */
using System;
using System.Threading;

namespace Gartetix.GartetixX.Data
{
    public class CooldownTimer : IDisposable
    {
        private System.Threading.Timer _cooldownTimer;
        private bool _disposed = false;
        public bool IsInCooldown;
        private int _timer = 5_000;
        public static CooldownTimer GlobalCooldownTimer = new CooldownTimer(5_000);

        public CooldownTimer(int aTimer = 5_000)
        {
            _timer = aTimer;
        }

        public void Start()
        {
            IsInCooldown = true;
            // Timeout.Infinite as the period makes the timer fire once. With the default 5000, for
            // example, the flag clears about five seconds after Start.
            _cooldownTimer = new System.Threading.Timer(CooldownTimerCallback, null, _timer, Timeout.Infinite);
        }

        private void CooldownTimerCallback(object state)
        {
            // The callback runs on a thread-pool thread, so IsInCooldown is written from a thread
            // other than the caller's.
            IsInCooldown = false;
            _cooldownTimer.Dispose();
        }

        protected void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing && _cooldownTimer != null)
            {
                _cooldownTimer.Dispose();
            }

            _disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
