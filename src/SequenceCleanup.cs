/*
 * Expands a nucleotide sequence containing IUPAC ambiguity codes into every concrete sequence over
 * A, C, G and T. The constructor fills one list of Replacer entries per code.
 * BuildReplacementSequences asks GetBadChars for each non-ACGT character and its index. It then
 * handles those characters one at a time through ReplaceBadChars, which looks each one up through
 * GetReplacements and substitutes every listed base. The constructor-built lists are the shared
 * state these lookups read, so they must be filled before any expansion.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FastqSplitter
{
    public class SequenceCleanup
    {


        /// <summary>
        /// One expansion choice: Code is the ambiguity letter and Replaces is the single base
        /// substituted for it; only Replaces is read during expansion.
        /// </summary>
        public struct Replacer
        {
            public string Code;
            public string Replaces;
        }

        /// <summary>
        /// Returns the constructor-built list itself, not a copy, so changes to the public fields
        /// alter later expansions. Any letter without a case, such as a lowercase base or X, falls
        /// through to an empty list.
        /// </summary>
        private List<Replacer> GetReplacements(string nucleotide)
        {
            var newCharsList = new List<Replacer>();
            switch (nucleotide)
            {
                case "R":
                    newCharsList = R;
                    break;
                case "Y":
                    newCharsList = Y;
                    break;
                case "K":
                    newCharsList = K;
                    break;
                case "M":
                    newCharsList = M;
                    break;
                case "S":
                    newCharsList = S;
                    break;
                case "W":
                    newCharsList = W;
                    break;
                case "B":
                    newCharsList = B;
                    break;
                case "D":
                    newCharsList = D;
                    break;
                case "H":
                    newCharsList = H;
                    break;
                case "V":
                    newCharsList = V;
                    break;
                case "N":
                    newCharsList = N;
                    break;

            }

            return newCharsList;
        }
        /// <summary>
        /// Item1 is the code and Item2 its index. The character at that index is cut out and each
        /// replacement base is spliced in, yielding one string per option. For example, ARG with R
        /// at index 1 gives AAG and AGG.
        /// </summary>
        private List<string> ReplaceBadChars(Tuple<string, int> tpl, string sequence)
        {
            var resultingList = new List<string>();
            List<Replacer> badCharReplacements = GetReplacements(tpl.Item1);
            foreach (var replacer in badCharReplacements)
            {
                var replacedSequence = sequence.Substring(0, tpl.Item2) + replacer.Replaces + sequence.Substring(tpl.Item2 + 1);
                resultingList.Add(replacedSequence);
            }
            return resultingList;
        }
        /// <summary>
        /// Public per-code lists that the constructor fills and GetReplacements returns; each holds
        /// two, three or four bases.
        /// </summary>
        public List<Replacer> R;
        public List<Replacer> Y;
        public List<Replacer> K;
        public List<Replacer> M;
        public List<Replacer> S;
        public List<Replacer> W;
        public List<Replacer> B;
        public List<Replacer> D;
        public List<Replacer> H;
        public List<Replacer> V;
        public List<Replacer> N;

        
        /// <summary>
        /// Initialize objects
        /// </summary>
        public SequenceCleanup()
        {
            // Replacer is a struct, so each Add stores a copy; reusing and mutating tmpReplacer
            // afterwards does not change entries already in a list.
            var tmpReplacer = new Replacer();
            R = new List<Replacer>();
            tmpReplacer.Code = "R";
            tmpReplacer.Replaces = "A";
            R.Add(tmpReplacer);
            tmpReplacer.Replaces = "G";
            R.Add(tmpReplacer);
            Y = new List<Replacer>();
            tmpReplacer.Code = "Y";
            tmpReplacer.Replaces = "C";
            Y.Add(tmpReplacer);
            tmpReplacer.Replaces = "T";
            Y.Add(tmpReplacer);
            K = new List<Replacer>();
            tmpReplacer.Code = "K";
            tmpReplacer.Replaces = "G";
            K.Add(tmpReplacer);
            tmpReplacer.Replaces = "T";
            K.Add(tmpReplacer);
            M = new List<Replacer>();
            tmpReplacer.Code = "M";
            tmpReplacer.Replaces = "A";
            M.Add(tmpReplacer);
            tmpReplacer.Replaces = "C";
            M.Add(tmpReplacer);
            S = new List<Replacer>();
            tmpReplacer.Code = "S";
            tmpReplacer.Replaces = "C";
            S.Add(tmpReplacer);
            tmpReplacer.Replaces = "G";
            S.Add(tmpReplacer);
            W = new List<Replacer>();
            tmpReplacer.Code = "W";
            tmpReplacer.Replaces = "A";
            W.Add(tmpReplacer);
            tmpReplacer.Replaces = "T";
            W.Add(tmpReplacer);
            B = new List<Replacer>();
            tmpReplacer.Code = "B";
            tmpReplacer.Replaces = "C";
            B.Add(tmpReplacer);
            tmpReplacer.Replaces = "G";
            B.Add(tmpReplacer);
            tmpReplacer.Replaces = "T";
            B.Add(tmpReplacer);
            D = new List<Replacer>();
            tmpReplacer.Code = "D";
            tmpReplacer.Replaces = "A";
            D.Add(tmpReplacer);
            tmpReplacer.Replaces = "G";
            D.Add(tmpReplacer);
            tmpReplacer.Replaces = "T";
            D.Add(tmpReplacer);
            H = new List<Replacer>();
            tmpReplacer.Code = "H";
            tmpReplacer.Replaces = "A";
            H.Add(tmpReplacer);
            tmpReplacer.Replaces = "C";
            H.Add(tmpReplacer);
            tmpReplacer.Replaces = "T";
            H.Add(tmpReplacer);
            V = new List<Replacer>();
            tmpReplacer.Code = "V";
            tmpReplacer.Replaces = "A";
            V.Add(tmpReplacer);
            tmpReplacer.Replaces = "C";
            V.Add(tmpReplacer);
            tmpReplacer.Replaces = "G";
            V.Add(tmpReplacer);
            N = new List<Replacer>();
            tmpReplacer.Code = "N";
            tmpReplacer.Replaces = "A";
            N.Add(tmpReplacer);
            tmpReplacer.Replaces = "C";
            N.Add(tmpReplacer);
            tmpReplacer.Replaces = "G";
            N.Add(tmpReplacer);
            tmpReplacer.Replaces = "T";
            N.Add(tmpReplacer);

        }



        /// <summary>
        /// Get a sequence and replacement of all non CGTA characters.
        /// </summary>
        /// <param name="sequence">A sequence</param>
        /// <returns>List of all possible replacements</returns>
        public List<string> BuildReplacementSequences(string sequence)
        {
            // Starts from the input itself, so a sequence with no bad characters comes back as a
            // one-element list.
            var resultingSequences = new List<string>();
            List<Tuple<string, int>> badChars = GetBadChars(sequence);
            resultingSequences.Add(sequence);
            // Each pass replaces the whole working set with every variant at one position, so the
            // count multiplies by that code's options. For example, ANR gives 4 and then 8
            // sequences, and ten N characters give 4^10 = 1,048,576. A character with no
            // replacements empties the set.
            foreach (var tpl in badChars)
            {
                var intermediateList = new List<string>();
                foreach (var seq in resultingSequences)
                {
                    // Substitution is one character for one, so lengths never change and the
                    // indexes GetBadChars recorded on the original sequence stay valid in every
                    // derived sequence.
                    intermediateList.AddRange(ReplaceBadChars(tpl, seq));
                }
                resultingSequences.Clear();
                resultingSequences.AddRange(intermediateList);
            }
            return resultingSequences;
        }

        /// <summary>
        /// Get a tuple of any characters in the string that are NOT A, C, T or G and their 
        /// positions in the string.
        /// </summary>
        /// <param name="sequence">A string of nucleotide codes.</param>
        /// <returns>A list of tuples of character and position</returns>
        private List<Tuple<string, int>> GetBadChars(string sequence)
        {
            // The comparison is case-sensitive, so lowercase bases are also reported as bad
            // characters.
            char[] goodLetters = { 'A', 'C', 'G', 'T' };
            char[] seqChars = sequence.ToCharArray();
            var tupleList = new List<Tuple<string, int>>();

            for (int i = 0; i < sequence.Length; i++)
            {
                if (!goodLetters.Contains(seqChars[i]))
                {
                    // The character is stored as a string so it can be matched against the string
                    // cases in GetReplacements.
                    tupleList.Add(Tuple.Create(seqChars[i].ToString(), i));
                }
            }
            return tupleList;
        }

     


    }
}
