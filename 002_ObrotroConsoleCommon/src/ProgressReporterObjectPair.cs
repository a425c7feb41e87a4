namespace Obrotro.Console.Common
{
    /// <summary>
    /// An object and the progress reporter that ProgressCombiner made for its share of the work.
    /// </summary>
    public class ProgressReporterObjectPair<T>
    {
        public ProgressReporterObjectPair(IProgressReporter progressReporter, T value)
        {
            ProgressReporter = progressReporter;
            Value = value;
        }

        public IProgressReporter ProgressReporter { get; private set; }

        public T Value { get; private set; }
    }
}
