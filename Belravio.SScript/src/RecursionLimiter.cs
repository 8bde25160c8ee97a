using Belravio.SScript.Properties;
using System;

namespace Belravio.SScript
{
    /// <summary>
    /// Limits the depth of recursion.
    /// </summary>
    [Serializable]
    public class RecursionLimiter
    {
        /// <summary>
        /// Not serialized, so a deserialized limiter starts at depth 0 while keeping its limit.
        /// </summary>
        [NonSerialized]
        int count;

        /// <summary>
        /// Gets the current count which is the recursion depth.
        /// </summary>
        /// <remarks>
        /// The recursion depth makes larger by increments just after calling.
        /// </remarks>
        public int Count
        {
            get { return count; }
        }

        int limit = 1000;

        /// <summary>
        /// Gets or sets the limit of recursion depth.
        /// </summary>
        /// <value>Default: 1000</value>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="value"/> is negative.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// <see cref="Count"/> is not 0.
        /// </exception>
        public int Limit
        {
            get
            {
                return limit;
            }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("value", (object)value, Resources.RecLimiterErrSetLimitNeg);
                // Changing the limit mid-run could leave Count above a lowered limit, so it is
                // only allowed while no call is active.
                if (count > 0)
                    throw new InvalidOperationException(Resources.RecLimiterErrSetLimitCountNonzero);
                limit = value;
            }
        }

        /// <summary>
        /// Initializes a new instance with limit of 1000.
        /// </summary>
        public RecursionLimiter()
        {
        }

        /// <summary>
        /// Initializes a new instance with the specified limit.
        /// </summary>
        /// <param name="limit">limit of depth of recursion</param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="limit"/> is negative.
        /// </exception>
        public RecursionLimiter(int limit)
        {
            // Goes through the setter so a negative limit is rejected; Count is 0 here, so the
            // count check always passes.
            Limit = limit;
        }

        /// <summary>
        /// Increases the count of recursion, and checks whether too many recursion.
        /// </summary>
        /// <see cref="DecreaseCount"/>
        /// <exception cref="TooManyRecursionException">too many recursion.</exception>
        public void IncreaseCount()
        {
            // Checked before incrementing, so Count never exceeds Limit: with limit 1000, calls at
            // depths 0 through 999 succeed and the 1001st nested call throws. A limit of 0 rejects
            // every call.
            if (count >= limit)
                throw new TooManyRecursionException();
            count++;
        }

        /// <summary>
        /// Decreases the count of recursion.
        /// </summary>
        /// <see cref="IncreaseCount"/>
        /// <exception cref="InvalidOperationException"/>
        public void DecreaseCount()
        { 
            // A zero count means the calls are unbalanced; throwing keeps Count from going
            // negative.
            if (count == 0)
                throw new InvalidOperationException(Resources.RecLimiterErrDecCountCountZero);
            count--;
        }
    }
}
