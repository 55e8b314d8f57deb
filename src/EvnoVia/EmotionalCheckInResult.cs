/*
 * Holds one check-in result: the time it was made, a set of words and a float score.
 */
using System;
using System.Collections.Generic;


namespace EvnoVia
{
    public class EmotionalCheckInResult
    {
        public DateTime Date = DateTime.Now;

        /// <summary>
        /// The set ignores case, so "Calm" and "calm" are stored once.
        /// </summary>
        public HashSet<string> Words = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);

        public float Okayness;

        /// <summary>
        /// Two results are equal when their Date values match, whatever their Words or Okayness;
        /// GetHashCode also uses only Date, so hashed collections stay consistent with Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            var checkIn = obj as EmotionalCheckInResult;
            return checkIn != null &&
                   Date == checkIn.Date;
        }

        public override int GetHashCode()
        {
            return 884517729 + Date.GetHashCode();
        }
    }
}
