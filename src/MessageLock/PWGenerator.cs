/*
 * Generates random passwords from a character pool built out of the lower-case, upper-case, digit
 * and special-character sets that the static Include flags switch on. The parameterless and
 * one-argument overloads pass their length bounds to the two-argument Generate. That method picks
 * a length, then draws characters without replacement until the pool is used up, and then starts
 * over. All random numbers come from GetRandomNumber, which reads bytes from an
 * RNGCryptoServiceProvider and redraws any value that would bias the result. Failures are shown
 * through Helpers.ShowException and returned as an empty string.
 */
using System;
using MessageLock.Classes.Utility;

namespace MessageLock
{
    /// <summary>
    /// PasswordGenerator utility class
    /// </summary>
    internal static class PWGenerator
    {
        /// <summary>
        /// Defaults for the parameterless Generate; the length draw uses max + 1 as an exclusive
        /// bound, so every length from 8 through 12 can occur.
        /// </summary>
        private static int DEFAULT_MIN_PASSWORD_LENGTH = 8;
        private static int DEFAULT_MAX_PASSWORD_LENGTH = 12;

        /// <summary>
        /// The four source sets joined according to the Include flags; each call copies them into
        /// new arrays, so the swaps during generation never touch these strings.
        /// </summary>
        private static string PASSWORD_CHARS_LCASE = "abcdefgijkmnopqrstwxyz";
        private static string PASSWORD_CHARS_UCASE = "ABCDEFGHJKLMNPQRSTWXYZ";
        private static string PASSWORD_CHARS_NUMERIC = "023456789";
        private static string PASSWORD_CHARS_SPECIAL = "*$-+?_&=!%{}";

        /// <summary>
        /// Static flags shared by every caller, all false until set; with none set the pool is
        /// empty, the first character lookup throws, and Generate returns string.Empty from its
        /// catch.
        /// </summary>
        private static bool m_booIncludeUpperCase;
        private static bool m_booIncludeLowerCase;
        private static bool m_booIncludeNumbers;
        private static bool m_booIncludeSpecialChars;

        internal static bool IncludeUpperCase
        {
            get { return m_booIncludeUpperCase; }
            set { m_booIncludeUpperCase = value; }
        }

        internal static bool IncludeLowerCase
        {
            get { return m_booIncludeLowerCase; }
            set { m_booIncludeLowerCase = value; }
        }

        internal static bool IncludeNumbers
        {
            get { return m_booIncludeNumbers; }
            set { m_booIncludeNumbers = value; }
        }

        internal static bool IncludeSpecialChars
        {
            get { return m_booIncludeSpecialChars; }
            set { m_booIncludeSpecialChars = value; }
        }
        /// <summary>
        /// Generates a random password.
        /// </summary>
        /// <returns>
        /// Randomly generated password.
        /// </returns>
        /// <remarks>
        /// The generated password will be between 8-12 characters long.
        /// </remarks>
        internal static string Generate()
        {
            try
            {
                // Any exception is shown through Helpers.ShowException and turned into
                // string.Empty, so callers get a string instead of an exception.
                return Generate(DEFAULT_MIN_PASSWORD_LENGTH, DEFAULT_MAX_PASSWORD_LENGTH);
            }
            catch (Exception Ex)
            {
                Helpers.ShowException(Ex, true);
                return string.Empty;
            }
        }

        /// <summary>
        /// Generates a random password of the exact length of the required parameter.
        /// </summary>
        /// <param name="length">Exact password length.</param>
        /// <returns>
        /// Randomly generated password.
        /// </returns>
        internal static string Generate(int length)
        {
            try
            {
                // Equal bounds make the two-argument overload skip the random length draw and use
                // exactly length characters; a length of zero or less returns null from there.
                return Generate(length, length);
            }
            catch (Exception Ex)
            {
                Helpers.ShowException(Ex, true);
                return string.Empty;
            }
        }

        /// <summary>
        /// Generates a random password.
        /// </summary>
        /// <param name="minLength">Minimum password length</param>
        /// <param name="maxLength">Maximum password length</param>
        /// <returns>
        /// Randomly generated password.
        /// </returns>
        internal static string Generate(int minLength, int maxLength)
        {
            // Invalid bounds return null, but an exception returns string.Empty, so a caller may
            // see either value when no password is produced.
            try
            {
                // Make sure that input parameters are valid.
                if (minLength <= 0 || maxLength <= 0 || minLength > maxLength)
                    return null;

                char[] lowerCaseChars = PASSWORD_CHARS_LCASE.ToCharArray();
                char[] upperCaseChars = PASSWORD_CHARS_UCASE.ToCharArray();
                char[] numericChars = PASSWORD_CHARS_NUMERIC.ToCharArray();
                char[] specialChars = PASSWORD_CHARS_SPECIAL.ToCharArray();

                // The pool is built in the order lower, upper, digits, special;
                // AddCharactersToArray appends only characters its binary search does not find
                // among those already gathered.
                char[] chars = new char[0];
                if (IncludeLowerCase)
                    chars = AddCharactersToArray(chars, lowerCaseChars);
                if (IncludeUpperCase)
                    chars = AddCharactersToArray(chars, upperCaseChars);
                if (IncludeNumbers)
                    chars = AddCharactersToArray(chars, numericChars);
                if (IncludeSpecialChars)
                    chars = AddCharactersToArray(chars, specialChars);

                // Every chosen character lands in this one group, so leftGroupsOrder is {0} and
                // lastLeftGroupsOrderIdx stays 0; the group choice in the loop always takes group
                // 0 and resets, and all randomness comes from the length and character draws.
                char[][] charGroups = new char[][] { chars };

                // Use this array to track the number of unused characters in each
                // character group.
                int[] charsLeftInGroup = new int[charGroups.Length];

                // Initialize the count to be the length of each array.
                for (int i = 0; i < charsLeftInGroup.Length; i++)
                    charsLeftInGroup[i] = charGroups[i].Length;

                // Use this array to track (iterate through) the unused character 
                // groups.
                int[] leftGroupsOrder = new int[charGroups.Length];

                // Initialize the iterator.
                for (int i = 0; i < leftGroupsOrder.Length; i++)
                    leftGroupsOrder[i] = i;

                // Use a cryptographically strong generator for all random choices.
                System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider();

                // This array will hold password characters.
                char[] password = null;

                // Allocate appropriate memory for the password.
                if (minLength < maxLength)
                    password = new char[GetRandomNumber(rng, minLength, maxLength + 1)];
                else
                    password = new char[minLength];
                // Index of the next character to be added to password.
                int nextCharIdx;

                // Index of the next character group to be processed.
                int nextGroupIdx;

                // Index which will be used to track not processed character groups.
                int nextLeftGroupsOrderIdx;

                // Index of the last non-processed character in a group.
                int lastCharIdx;

                // Index of the last non-processed group.
                int lastLeftGroupsOrderIdx = leftGroupsOrder.Length - 1;

                // Generate password characters one at a time.
                for (int i = 0; i < password.Length; i++)
                {
                    // If only one character group remained unprocessed, process it;
                    // otherwise, pick a random character group from the unprocessed
                    // group list. To allow a special character to appear in the 
                    // first position, increment the second parameter of the Next
                    // function call by one, i.e. lastLeftGroupsOrderIdx + 1.
                    if (lastLeftGroupsOrderIdx == 0)
                        nextLeftGroupsOrderIdx = 0;
                    else
                        nextLeftGroupsOrderIdx = GetRandomNumber(rng, 0,
                                                                 lastLeftGroupsOrderIdx);

                    // Get the actual index of the character group, from which we will
                    // pick the next character.
                    nextGroupIdx = leftGroupsOrder[nextLeftGroupsOrderIdx];

                    // Get the index of the last unprocessed characters in this group.
                    lastCharIdx = charsLeftInGroup[nextGroupIdx] - 1;

                    // If only one unprocessed character is left, pick it; otherwise,
                    // get a random character from the unused character list.
                    if (lastCharIdx == 0)
                        nextCharIdx = 0;
                    else
                        nextCharIdx = GetRandomNumber(rng, 0, lastCharIdx + 1);

                    // Add this character to the password.
                    password[i] = charGroups[nextGroupIdx][nextCharIdx];

                    // If we processed the last character in this group, start over.
                    if (lastCharIdx == 0)
                        charsLeftInGroup[nextGroupIdx] = charGroups[nextGroupIdx].Length;
                    // There are more unprocessed characters left.
                    else
                    {
                        // Swap processed character with the last unprocessed character
                        // so that we don't pick it until we process all characters in
                        // this group.
                        if (lastCharIdx != nextCharIdx)
                        {
                            // Together with the count in charsLeftInGroup, this swap draws without
                            // replacement: a picked character moves past the unprocessed range, so
                            // no character repeats until the whole pool is used. With a
                            // 9-character pool the first pick is among 9, the next among 8, and
                            // when one remains it is taken and the count resets to 9.
                            char temp = charGroups[nextGroupIdx][lastCharIdx];
                            charGroups[nextGroupIdx][lastCharIdx] =
                                charGroups[nextGroupIdx][nextCharIdx];
                            charGroups[nextGroupIdx][nextCharIdx] = temp;
                        }
                        // Decrement the number of unprocessed characters in
                        // this group.
                        charsLeftInGroup[nextGroupIdx]--;
                    }
                    // If we processed the last group, start all over.
                    if (lastLeftGroupsOrderIdx == 0)
                        lastLeftGroupsOrderIdx = leftGroupsOrder.Length - 1;
                    // There are more unprocessed groups left.
                    else
                    {
                        // Swap processed group with the last unprocessed group
                        // so that we don't pick it until we process all groups.
                        if (lastLeftGroupsOrderIdx != nextLeftGroupsOrderIdx)
                        {
                            // With a single group, lastLeftGroupsOrderIdx is always 0, so this
                            // swap is never reached.
                            int temp = leftGroupsOrder[lastLeftGroupsOrderIdx];
                            leftGroupsOrder[lastLeftGroupsOrderIdx] =
                                leftGroupsOrder[nextLeftGroupsOrderIdx];
                            leftGroupsOrder[nextLeftGroupsOrderIdx] = temp;
                        }
                        // Decrement the number of unprocessed groups.
                        lastLeftGroupsOrderIdx--;
                    }
                }
                rng.Dispose();
                // Convert password characters into a string and return the result.
                return new string(password);
            }
            catch (Exception Ex)
            {
                // Reached when indexing fails, for example on an empty pool; the error is shown
                // and string.Empty is returned.
                Helpers.ShowException(Ex, true);
                return string.Empty;
            }

        }

        /// <summary>
        /// Returns a uniformly distributed random number in [minValue, maxValue).
        /// </summary>
        private static int GetRandomNumber(System.Security.Cryptography.RNGCryptoServiceProvider rng, int minValue, int maxValue)
        {
            // maxValue is exclusive; an empty or inverted range returns minValue without drawing
            // any bytes.
            if (maxValue <= minValue)
                return minValue;

            byte[] randomBytes = new byte[4];
            uint range = (uint)(maxValue - minValue);
            // limit is the largest multiple of range not above uint.MaxValue. For range 10,
            // uint.MaxValue % 10 is 5, so limit is 4294967290. The top 6 values are redrawn, which
            // leaves 429496729 accepted values for each remainder 0 to 9.
            uint limit = uint.MaxValue - (uint.MaxValue % range);
            uint value;
            do
            {
                // Each try reads four fresh random bytes as one unsigned 32-bit value.
                rng.GetBytes(randomBytes);
                value = BitConverter.ToUInt32(randomBytes, 0);
            } while (value >= limit);

            // Adding minValue shifts the remainder into [minValue, maxValue); GetRandomNumber(rng,
            // 8, 13) returns 8 to 12.
            return minValue + (int)(value % range);
        }

        /// <summary>
        /// Adds only unique chars from newChars to chars.
        /// </summary>
        /// <param name="chars"></param>
        /// <param name="newChars"></param>
        /// <returns></returns>
        private static char[] AddCharactersToArray(char[] chars, char[] newChars)
        {
            try
            {
                // tempArray is replaced, never resized, so the array passed in as chars is left
                // unchanged.
                char[] tempArray = chars;
                char[] holder = new char[0];

                // Iterate newChars
                for (int i = 0; i < newChars.Length; i++)
                {
                    // Perform binary lookup along the character array.
                    int index = System.Array.BinarySearch(tempArray,
                                                                  newChars[i]);

                    // If character c not found, add it to the temporary character array 
                    if (index < 0)
                    {
                        // Each added character allocates an array one longer, copies the existing
                        // characters, and puts the new one last, which keeps the characters in
                        // order of first appearance.
                        holder = new char[tempArray.Length + 1];

                        tempArray.CopyTo(holder, 0);
                        holder[holder.Length - 1] = newChars[i];

                        // Make temporary character array the new character array.
                        tempArray = holder;
                    }
                }

                return tempArray;
            }
            catch (Exception Ex)
            {
                Helpers.ShowException(Ex, true);
                // A null result makes the next binary search or the later indexing in Generate
                // throw, and Generate's catch turns that into string.Empty.
                return null;
            }
        }
    } // closing classs
} // closing namespace
