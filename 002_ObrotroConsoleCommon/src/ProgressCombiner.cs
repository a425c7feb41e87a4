using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.Console.Common
{
    /// <summary>
    /// <para>This class can be used by a task that does a variety of different steps and
    /// reports progress on each step separately. The outer task can create a
    /// ProgressCombiner object and pass each step an IProgressReporter from
    /// <see cref="CreateProgressInput"/>. Those inner steps cannot directly cancel the outer
    /// task, but they can throw an exception when they catch a cancel action on
    /// their reporter.</para>
    /// 
    /// <para>For example, one step which takes 80% of the process could create a
    /// ProgressInput with a weight of <c>0.8</c> and set its value to <c>0.25</c>
    /// after 20% of its steps are complete in its arbitrary-sized, text-based
    /// loop. This will set the outer progress report to <c>0.2 = 0.25 * 0.8</c>.
    /// When this outer step's inner work is complete, the outer reporter's ProgressInput
    /// will return <c>1.0</c>, which is the default, so that a single step can
    /// take less than (or more than) its weighted time.</para>
    /// 
    /// <para>When the task is complete, this class is discarded.</para>
    /// </summary>
    public class ProgressCombiner
    {
        /// <summary>
        /// Every combined value is pushed to this reporter; when this combiner is a child, this is
        /// its ProgressInput in the outer combiner.
        /// </summary>
        private readonly IProgressReporter _parent;
        /// <summary>
        /// Inputs are only ever added, never removed, so a finished step keeps counting toward the
        /// total.
        /// </summary>
        private readonly IList<ProgressInput> _progressSources = new List<ProgressInput>();

        public ProgressCombiner(IProgressReporter parent)
        {
            if (parent == null)
                throw new ArgumentNullException("parent");

            _parent = parent;
        }

        /// <summary>
        /// Inputs are created in enumeration order, one per object, and ToList forces them all to
        /// register at once.
        /// </summary>
        public IList<ProgressReporterObjectPair<T>> CreateMultipleProgressInputs<T>(IEnumerable<T> objects, Func<T, double> objectToWeight)
        {
            return objects
                .Select(x => new ProgressReporterObjectPair<T>(CreateProgressInput(objectToWeight(x)), x))
                .ToList();
        }
        public IList<ProgressReporterObjectPair<T>> CreateMultipleProgressInputs<T>(IEnumerable<T> objects, double weight)
        {
            return CreateMultipleProgressInputs(objects, x => weight);
        }

        /// <summary>
        /// Every reporter gets the same weight; with a count of zero the array is empty and nothing
        /// is added.
        /// </summary>
        public IProgressReporter[] CreateMultipleProgressInputs(int numberOfInputs, double weights)
        {
            IProgressReporter[] result = new IProgressReporter[numberOfInputs];

            for (int i = 0; i < numberOfInputs; i++)
            {
                result[i] = CreateProgressInput(weights);
            }

            return result;
        }

        public IProgressReporter CreateProgressInput(double progressWeight)
        {
            var result = new ProgressInput(this, progressWeight);
            // Registering adds this weight to the total right away, so the overall fraction can
            // fall when a new input appears; with weights 1 and 1, input A at 1.0 gives 1 of 2,
            // then adding C of weight 2 gives 1 of 4.
            _progressSources.Add(result);
            ProgressUpdated();

            return result;
        }

        /// <summary>
        /// This method takes in a weight value and
        /// returns a new ProgressCombiner object
        /// with that weight that can be used to 
        /// track progress in a sub task.
        /// </summary>
        /// <param name="progressWeight"> Percentage of the work being done 
        /// by the child task out of whole work</param>
        /// <returns>A new ProgressCombiner object</returns>
        public ProgressCombiner CreateChildCombiner(double progressWeight)
        {
            // The child reports its own weighted total as value and maximum, which this input then
            // scales by progressWeight.
            return new ProgressCombiner(CreateProgressInput(progressWeight));
        }

        private class ProgressInput : IProgressReporter
        {
            private readonly ProgressCombiner _parent;

            private bool _isIndeterminate;
            private double _progressMaximum;
            private double _progressValue;

            public ProgressInput(ProgressCombiner parent, double weight)
            {
                if (parent == null)
                    throw new ArgumentNullException("parent");

                _parent = parent;
                // Each setter calls ProgressUpdated, which is why _parent must be assigned first.
                IsIndeterminate = false;
                ProgressValue = 0;
                ProgressMaximum = 1;
                // Weight is set last, after ProgressUpdated has already run three times; the input
                // was not yet in the list then, so those runs did not read it.
                Weight = weight;
            }

            public string Title 
            { 
                get { return _parent.Title; }
                set { _parent.Title = value; }
            }

            public string DescriptionContents
            {
                get { return _parent.DescriptionContents; }
                set { _parent.DescriptionContents = value; }
            }

            public bool IsIndeterminate
            {
                get
                {
                    return _isIndeterminate;
                }
                set
                {
                    _isIndeterminate = value;
                    _parent.ProgressUpdated();
                }
            }

            public double ProgressMaximum
            {
                get
                {
                    return _progressMaximum;
                }
                set
                {
                    _progressMaximum = value;
                    _parent.ProgressUpdated();
                }
            }

            public double ProgressValue
            {
                get
                {
                    return _progressValue;
                }
                set
                {
                    _progressValue = value;
                    _parent.ProgressUpdated();
                }
            }

            public double Weight { get; private set; }
        }

        /// <summary>
        /// This is called to generate the outer progress event based on all inner progress events.
        /// </summary>
        private void ProgressUpdated()
        {
            double weightsSum = 0;
            double progressSum = 0;
            bool anyIndeterminate = false;

            foreach (var progressSource in _progressSources)
            {
                weightsSum += progressSource.Weight;
                // An input whose maximum is zero adds its weight but no progress, so it keeps the
                // total below complete.
                if (progressSource.ProgressMaximum != 0)
                {
                    // Value is capped at its maximum so overshooting cannot exceed its weight; for
                    // value 3 of maximum 2 with weight 0.5, this adds 0.5.
                    progressSum += Math.Min(progressSource.ProgressValue, progressSource.ProgressMaximum) /
                        progressSource.ProgressMaximum * progressSource.Weight;
                }
                anyIndeterminate |= progressSource.IsIndeterminate;
            }

            // With no inputs or zero total weight, this reports 0 of 1 rather than a zero maximum.
            if (weightsSum == 0)
            {
                progressSum = 0;
                weightsSum = 1;
            }

            // Indeterminate is set before the maximum and value, and each assignment may raise its
            // own update on the parent.
            _parent.IsIndeterminate = anyIndeterminate;
            _parent.ProgressMaximum = weightsSum;
            _parent.ProgressValue = progressSum;
        }

        /// <summary>
        /// Title and description are not combined; every input reads and writes the one shared
        /// parent value.
        /// </summary>
        string Title
        {
            get
            {
                return _parent.Title;
            }
            set
            {
                _parent.Title = value;
            }
        }

        string DescriptionContents
        {
            get
            {
                return _parent.DescriptionContents;
            }
            set
            {
                _parent.DescriptionContents = value;
            }
        }
    }
}
