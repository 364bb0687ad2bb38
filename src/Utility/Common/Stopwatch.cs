using System;

namespace BrariVan.Utility.Common
{
    /// <summary>
    /// Measures elapsed time (wraps <see cref="System.Diagnostics.Stopwatch"/>).
    /// </summary>
    public sealed class Stopwatch
    {
        #region Fields

        private readonly System.Diagnostics.Stopwatch _stopwatch = System.Diagnostics.Stopwatch.StartNew();

        #endregion Fields

        #region Properties

        /// <summary>
        /// A new, running stopwatch.
        /// </summary>
        public static Stopwatch Instance
        {
            get { return new Stopwatch(); }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Restarts the measurement from zero.
        /// </summary>
        public void Start()
        {
            this._stopwatch.Restart();
        }

        /// <summary>
        /// Stops the measurement.
        /// </summary>
        /// <returns>This stopwatch.</returns>
        public Stopwatch Stop()
        {
            this._stopwatch.Stop();
            return this;
        }

        /// <summary>
        /// Gets the elapsed seconds, with fractions or as whole seconds.
        /// </summary>
        public double ElapsedSeconds(bool fractional)
        {
            double seconds = this._stopwatch.Elapsed.TotalSeconds;
            return fractional ? seconds : Math.Floor(seconds);
        }

        #endregion Methods
    }
}
