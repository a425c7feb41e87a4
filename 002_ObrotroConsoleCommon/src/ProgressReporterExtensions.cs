using System;
using System.ComponentModel;
using System.Threading;

namespace Obrotro.Console.Common
{
    public static class ProgressReporterExtensions
    {
        private const int Fps = 30;
        private const int Delay = 1000 / Fps;
        private const double MaxFakeProgress = 0.95;
        private static readonly TimeSpan DefaultExpectedDuration = new TimeSpan(0, 0, 10);

        /// <summary>
        /// Each call moves half the remaining distance, so repeated calls approach the target
        /// without reaching it; from 0 toward 1 the value goes 0.5, 0.75, 0.875.
        /// </summary>
        public static void StepToward(this IProgressReporter progress, double target)
        {
            // The target is capped at the maximum, and nothing happens when indeterminate or
            // already at or past the target.
            target = Math.Min(progress.ProgressMaximum, target);

            if ((!progress.IsIndeterminate) && target > progress.ProgressValue)
            {
                var initialValue = progress.ProgressValue;
                var difference = (target - initialValue); 

                progress.ProgressValue =
                    initialValue +
                    difference / 2;
            }
        }

        public static void Complete(this IProgressReporter progress)
        {
            // ProgressMaximum could have been set to 0, which would result in a division by zero if reverting to ProgressValue = ProgressMaximum
            if (progress.ProgressMaximum != 0)
            {
                // Value is always set equal to the maximum rather than to 1, so the fraction shown
                // is complete whatever the scale.
                progress.ProgressValue = progress.ProgressMaximum;
            }
            else
            {
                progress.ProgressMaximum = 1;
                progress.ProgressValue = 1;
            }
            progress.IsIndeterminate = false;
        }

        public static void Complete(this IProgressReporter progress, [Localizable(true)]string completionMessage)
        {
            progress.Complete();
            // The message is written after completion, so it replaces any description set during
            // the work.
            progress.DescriptionContents = completionMessage;
        }


        /// <summary>
        /// This is a convenience wrapper that does action() and causes progress towards target in a particular time (or some appropriate default).
        /// </summary>
        public static void PerformAction(this IProgressReporter progress, Action action)
        {
            progress.PerformAction(action, progress.ProgressMaximum, DefaultExpectedDuration);
        }

        public static void PerformAction(this IProgressReporter progress, Action action, TimeSpan expectedDuration)
        {
            progress.PerformAction(action, progress.ProgressMaximum, expectedDuration);
        }

        public static void PerformAction(this IProgressReporter progress, Action action, double target)
        {
            progress.PerformAction(action, target, DefaultExpectedDuration);
        }

        /// <summary>
        /// Progress eases toward target on a pool thread while action runs on the calling thread;
        /// the value is set to target even when action throws.
        /// </summary>
        public static void PerformAction(this IProgressReporter progress, Action action, double target, TimeSpan expectedDuration)
        {
            var mre = new ManualResetEvent(false);

            var fakeProgressAction = new Action(() =>
            {
                var initialValue = progress.ProgressValue;
                var difference = (target - initialValue); 
                var startTime = DateTime.Now;

                while(true)
                {
                    double elapsedTimeInSeconds = (DateTime.Now - startTime).TotalSeconds; 
                    double fakeProgress = ProgressFunc(elapsedTimeInSeconds, expectedDuration.TotalSeconds);

                    if (fakeProgress > MaxFakeProgress)
                    {
                        // The simulation stops at 95% of the distance and never reaches target by
                        // itself; only the final assignment does.
                        progress.ProgressValue = initialValue + MaxFakeProgress * difference;
                        break;
                    }

                    progress.ProgressValue = initialValue + fakeProgress * difference;

                    // Waiting on the event both paces the updates at about 30 per second (33 ms)
                    // and ends the loop as soon as action finishes.
                    if (mre.WaitOne(Delay))
                    {
                        break;
                    }
                }
            });

            try
            {
                IAsyncResult result = fakeProgressAction.BeginInvoke(null, null); 
                try
                {
                    action();
                }
                finally
                {
                    mre.Set();
                    // Waiting for the simulation to exit before writing target keeps a late
                    // simulated value from overwriting it.
                    fakeProgressAction.EndInvoke(result);

                    progress.ProgressValue = target;
                }
            }
            finally
            {//If BeginInvoke inside the try block fails with
             // Out of memory exception, we don't want ManualResetEvent to hang
                if (mre != null)
                    mre.Dispose();
            }
        }

        /// <summary>
        /// This returns a percentage of an event completed given an elapsed time and an expected duration
        /// </summary>
        /// <param name="elapsedTimeInSeconds">Time that has passed since the start of the event</param>
        /// <param name="expectedDurationInSeconds">Expected total duration of the event</param>
        /// <returns>Percentage (0.0 - 1.0) of an event completed</returns>
        private static double ProgressFunc(double elapsedTimeInSeconds, double expectedDurationInSeconds)
        {
            // With c scaled by log2(20), the curve reaches 1 - 1/20 = 0.95 exactly at the expected
            // duration; for 10 seconds, 5 seconds gives about 0.78.
            double c = elapsedTimeInSeconds * Math.Log(20, 2) / expectedDurationInSeconds;
            return 1 - Math.Pow(2, -c);
        }
    }
}
