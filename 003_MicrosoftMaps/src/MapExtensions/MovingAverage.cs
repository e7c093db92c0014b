using System.Diagnostics.CodeAnalysis;

namespace Microsoft.Maps.MapExtensions
{
    /// <summary>
    /// Provides a moving average.
    /// </summary>
    public class MovingAverage
    {
        /// <summary>
        /// Locks concurrent access to the array. 
        /// </summary>
        private object arrayLock = new object();

        /// <summary>
        /// Size of the average.
        /// </summary>
        private int size;

        /// <summary>
        /// Position of the next write in the array.
        /// </summary>
        private int position;

        /// <summary>
        /// Value array.
        /// </summary>
        private double[] array;

        /// <summary>
        /// Average.
        /// </summary>
        private double avg;

        /// <summary>
        /// Sum of the values.
        /// </summary>
        private double sum;

        /// <summary>
        /// Array is full.
        /// </summary>
        private bool fullArray;

        /// <summary>
        /// Initializes a new instance of the MovingAverage type.
        /// </summary>
        /// <param name="size">Number of elements in the computation of the moving average.</param>
        /// <param name="initialValue">Initial average value.</param>
        public MovingAverage(int size, double initialValue)
        {
            // Sizes of zero or less are treated as 1.
            if (size <= 0)
            {
                size = 1;
            }

            this.size = size;
            this.array = new double[size];
            // The initial value counts as the first sample in slot 0, with position left at 0. Example:
            // size 3, initial 6, then Add(9) gives (6 + 9) / 2 = 7.5.
            this.array[0] = initialValue;
            this.sum = initialValue;
            this.avg = initialValue;
            this.fullArray = this.size == 1;
        }

        /// <summary>
        /// Initializes a new instance of the MovingAverage type with a default initial average value.
        /// </summary>
        /// <param name="size">Number of elements in the computation of the moving average.</param>
        [SuppressMessage("Microsoft.Performance", "CA1805:DoNotInitializeUnnecessarily")]
        public MovingAverage(int size) : this(size, 0.0)
        {
            // A position of -1 makes the first Add write slot 0, so the 0.0 placeholder is overwritten
            // rather than averaged in. Average reads 0 until then.
            this.fullArray = false;
            this.position = -1;
        }

        /// <summary>
        /// Gets the moving average value.
        /// </summary>
        public double Average
        {
            get
            {
                return this.avg;
            }
        }

        /// <summary>
        /// Adds the next value in the average.
        /// </summary>
        /// <param name="value">Next value.</param>
        public void Add(double value)
        {
            lock (this.arrayLock)
            {
                if (!this.fullArray)
                {
                     // Current size < element, also the current position.
                    if (++this.position >= size)
                    {
                        // The array has reached full size.
                        this.fullArray = true;

                        // Start over.
                        this.position = 0;
                    }
                    else
                    {
                        // Adding the elements until the first rollover.
                        this.array[this.position] = value;
                        this.sum += value;
                        // Divides by the number of samples stored so far; position is the index of the
                        // newest one.
                        this.avg = this.sum / (this.position + 1);

                        // Done, computed on partial data set.
                        return;
                    }
                }

                // Array is full. Can do normal computation.
                this.sum -= this.array[this.position];
                // The position points at the oldest sample, whose value was just removed from the sum.
                // Example: size 3 holding 1, 2, 3 with sum 6; Add(4) replaces 1, giving sum 9 and
                // average 3.
                this.array[this.position] = value;
                this.sum += value;

                // Values after the fisrt rollover are computed on the exact set (size).
                this.avg = this.sum / this.size;

                // Next position to modify.
                if (++this.position >= size)
                {
                    this.position = 0;
                }
            }
        }

        /// <summary>
        /// Calculates the aproximate size of MovingAverage in memory given the size of the array.
        /// </summary>
        /// <param name="arraySize">The size of the array.</param>
        /// <returns>The size in bytes of the MovingAverage class and its array member.</returns>
        /// <remarks>MovingAverage overhead = reference (8) + array size (8 * n) + double avg (8) + double sum (8) + bool fullArray (1) + int position (4)</remarks>
        [SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", MessageId = "8*arraySize")]
        public static int Size(int arraySize)
        {
            // Example: arraySize 10 gives 8 + 80 + 8 + 8 + 1 + 4 = 109 bytes.
            return 8 + (8 * arraySize) + 8 + 8 + 1 + 4;
        }
    }
}
