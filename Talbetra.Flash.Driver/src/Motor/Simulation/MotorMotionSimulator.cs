/*
 * Simulates motor motion in software. A high-resolution timer fires every update interval, and
 * each tick advances the motion profile simulator toward the current set point in one-millisecond
 * steps. MoveAbsolute sets the target and limits and starts the timer when idle, Stop moves the
 * target to a stopping point, and Abort halts at once. The timer callback stops itself when the
 * profile finishes or an update throws, then releases waiters and raises completion or fault
 * events.
 */
using Talbetra.Flash.Driver.CustomTimer;
using Talbetra.Flash.Driver.Motor.Simulation.MotionProfile;
using Talbetra.Flash.Driver.Utility;
using System;
using System.Threading;

namespace Talbetra.Flash.Driver.Motor.Simulation
{
    public sealed class MotorMotionSimulator
    {
        /// <summary>
        /// Starts signaled so Wait returns at once before any move; it is reset when a move starts
        /// and set on finish, fault or abort.
        /// </summary>
        private readonly ManualResetEvent _simulationCompleteWaitHandler = new(true);
        /// <summary>
        /// Guards the set point, elapsed time and profile state shared by callers and the timer
        /// callback.
        /// </summary>
        private readonly object _sync = new();
        private readonly HighResolutionTimer _simulationUpdateTimer;
        private readonly IMotionProfileSimulator _motionProfileSimulator;
        private readonly int _simTimeModifier;
        private readonly long _updateIntervalMillis;

        private double _setPoint;
        private long _elapsedMillis;

        public MotorMotionSimulator(IMotionProfileSimulator motionProfileSimulator, long updateIntervalMillis = 25, int simTimeModifier = 1)
        {
            _updateIntervalMillis = updateIntervalMillis;
            _simTimeModifier = simTimeModifier;
            _motionProfileSimulator = motionProfileSimulator;

            _simulationUpdateTimer = new HighResolutionTimer(_updateIntervalMillis);
            _simulationUpdateTimer.Elapsed += OnTimerElapsed;
        }
    
        public event OneValueHandler<Exception> MotionFaulted;

        public delegate void SimulationStateChangedHandler(double elapsedMillis, double position, double velocity, double acceleration);

        public event SimulationStateChangedHandler MotionCompleted;

        public event SimulationStateChangedHandler MotionUpdated;

        public event VoidHandler MotionStarted;

        public event VoidHandler MotionUpdating;

        public bool IsFaulted { get; private set; }

        public bool IsMoving { get; private set; }

        public double Position { get; private set; }

        public Exception LastFault { get; private set; }
    
        /// <summary>
        /// Halts without taking _sync and without raising any event; the profile is reset at its
        /// own position, so the next move starts from there.
        /// </summary>
        public void Abort()
        {
            _simulationUpdateTimer.Stop(true);
            _motionProfileSimulator.Reset(_motionProfileSimulator.Position);
            IsMoving = false;
            SignalWaitHandler();
        }

        public void ClearFaults()
        {
            IsFaulted = false;
        }

        public void MoveAbsolute(double setPoint, double velocity, double acceleration, bool wait = false)
        {
            lock (_sync)
            {
                // When faulted, the handle stays signaled, so a waiting caller returns at once and
                // then has LastFault thrown.
                if (!IsFaulted)
                    ResetWaitHandler();
                SetNewSetPoint(setPoint, velocity, acceleration);

                // If the timer is already running, only the set point and limits change, so a move
                // in flight is retargeted and keeps its elapsed time; a fault blocks starting
                // until ClearFaults.
                if (!_simulationUpdateTimer.IsRunning && !IsFaulted)
                {
                    _elapsedMillis = 0;
                    _motionProfileSimulator.Reset(_motionProfileSimulator.Position);
                    _simulationUpdateTimer.Start();
                    IsMoving = true;
                }
            }

            // Raised outside the lock, and also when a running move is only retargeted.
            if (MotionStarted != null && !IsFaulted)
            {
                MotionStarted();
            }

            if (MotionFaulted != null && IsFaulted)
            {
                MotionFaulted(LastFault);
            }

            if (wait)
            {
                Wait();
                if (IsFaulted)
                    throw LastFault;
            }
        }

        public void Stop(double deceleration)
        {
            if (!_simulationUpdateTimer.IsRunning)
                return;

            lock (_sync)
            {
                var velocity = _motionProfileSimulator.Velocity;
                // Stopping distance is v²/(2a): velocity 10 and deceleration 50 give 100/50/2 = 1,
                // so the set point moves 1 past the current position in the direction of travel.
                // Velocity 0 targets the current position. A deceleration of 0 makes the distance
                // infinite, or NaN when velocity is also 0.
                var distanceMinimum = Math.Abs((velocity * velocity) / deceleration / 2);

                if (velocity > 0)
                    _setPoint = _motionProfileSimulator.Position + distanceMinimum;
                else
                    _setPoint = _motionProfileSimulator.Position - distanceMinimum;

                // The deceleration stays the profile's acceleration limit for the rest of the
                // move.
                _motionProfileSimulator.MaxAcceleration = deceleration;
            }
        }

        public bool Wait(int timeout)
        {
            return _simulationCompleteWaitHandler.WaitOne(timeout);
        }

        private void OnTimerElapsed(object sender, HighResolutionTimerElapsedEventArgs e)
        {
            bool finished;
            lock (_sync)
            {
                try
                {
                    // Any exception is kept as LastFault rather than leaving the timer callback.
                    UpdateMotionState();
                }
                catch (Exception ex)
                {
                    IsFaulted = true;
                    LastFault = ex;
                }

                finished = _motionProfileSimulator.IsFinished;
                if (finished || IsFaulted)
                {
                    IsMoving = false;
                    _simulationUpdateTimer.Stop(true);
                    SignalWaitHandler();
                }
            }

            // Raised outside the lock: handlers (e.g. TwoStateActuatorSimulator) take their own lock,
            // which a caller of MoveAbsolute may hold while it waits for _sync.
            if (IsFaulted && MotionFaulted != null)
            {
                MotionFaulted(LastFault);
            }

            // Raised only when the profile finished, not on a fault alone.
            if (finished && MotionCompleted != null)
            {
                MotionCompleted(_elapsedMillis, _motionProfileSimulator.Position, _motionProfileSimulator.Velocity, _motionProfileSimulator.Acceleration);
            }
        }

        private void ResetWaitHandler()
        {
            _simulationCompleteWaitHandler.Reset();
        }

        private void SetNewSetPoint(double setPoint, double vMax, double aMax)
        {
            lock (_sync)
            {
                // Monitor locks are reentrant, so this nested lock does not block when called from
                // inside MoveAbsolute's lock.
                _setPoint = setPoint;
                _motionProfileSimulator.MaxAcceleration = aMax;
                _motionProfileSimulator.MaxVelocity = vMax;
            }
        }

        private void SignalWaitHandler()
        {
            _simulationCompleteWaitHandler.Set();
        }

        private void UpdateMotionState()
        { 
            // Raised before stepping; OnTimerElapsed already holds _sync at this point.
            MotionUpdating?.Invoke();

            lock (_sync)
            {
                // Each tick runs interval × modifier one-millisecond steps, so interval 25 and
                // modifier 4 give 100 simulated ms per 25 ms tick; the loop stops early once the
                // profile finishes.
                var iterations = _updateIntervalMillis * _simTimeModifier;

                for (var i = 0; i < iterations; i++)
                {
                    Position = _motionProfileSimulator.Update(_setPoint, ++_elapsedMillis);

                    if (_motionProfileSimulator.IsFinished)
                        break;
                }

                MotionUpdated?.Invoke(_elapsedMillis, _motionProfileSimulator.Position, _motionProfileSimulator.Velocity, _motionProfileSimulator.Acceleration);
            }
        }
    
        /// <summary>
        /// Blocks with no timeout; it is called only from MoveAbsolute when wait is true.
        /// </summary>
        private void Wait()
        {
            _simulationCompleteWaitHandler.WaitOne();
        }
    }
}
