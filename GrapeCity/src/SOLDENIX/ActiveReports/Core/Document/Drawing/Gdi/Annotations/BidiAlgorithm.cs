/*
 * Resolves bidirectional embedding levels for one paragraph of character types and turns them into
 * a visual order, following the UAX#9 steps named in its method summaries. The constructor checks
 * and copies the type array, then SetClassResolvedLevels runs every phase over shared per-instance
 * arrays. First, explicit levels come from embedding and override codes. Next, those codes and BN
 * are squeezed out, each run of equal level has its weak types, neutral types and implicit levels
 * resolved, and the removed codes are put back. GetLevels then applies the line rules for given
 * line breaks, GetReordering turns those levels into a per-line index permutation, and an optional
 * static trace hook sees the arrays after each phase.
 */
using System;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Utility;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Annotations
{
    /// <summary>
    /// This is a bit more convenient, stateful interface to the Bidi Engine.
    /// </summary>
    internal sealed class BidiAlgorithm
    {
        /// <summary>
        /// Types strong left to right
        /// </summary>
        public const byte L = 0;
        /// <summary>
        /// Types left to right embedding
        /// </summary>
        public const byte LRE = 1;
        /// <summary>
        /// Types left to right override
        /// </summary>
        public const byte LRO = 2;
        /// <summary>
        /// Types strong right to left
        /// </summary>
        public const byte R = 3;
        /// <summary>
        /// Types strong right to left arabic
        /// </summary>
        public const byte AL = 4;
        /// <summary>
        /// Types right to left embedding
        /// </summary>
        public const byte RLE = 5;
        /// <summary>
        /// Types right to left override
        /// </summary>
        public const byte RLO = 6;
        /// <summary>
        /// Types pop direcional format
        /// </summary>
        public const byte PDF = 7;
        /// <summary>
        /// Types european number
        /// </summary>
        public const byte EN = 8;
        /// <summary>
        /// Types european number separator
        /// </summary>
        public const byte ES = 9;
        /// <summary>
        /// Types european number terminator
        /// </summary>
        public const byte ET = 10;
        /// <summary>
        /// Types arabic number
        /// </summary>
        public const byte AN = 11;
        /// <summary>
        /// Types common number separator
        /// </summary>
        public const byte CS = 12;
        /// <summary>
        /// Types nsm
        /// </summary>
        public const byte NSM = 13;
        /// <summary>
        /// Types boundary neutral
        /// </summary>
        public const byte BN = 14;
        /// <summary>
        /// Types block separator
        /// </summary>
        public const byte B = 15;
        /// <summary>
        /// Types segment separator
        /// </summary>
        public const byte S = 16;
        /// <summary>
        /// Types white space
        /// </summary>
        public const byte WS = 17;
        /// <summary>
        /// Types other noutral
        /// </summary>
        public const byte ON = 18;

        /// <summary>
        /// Minimum Type
        /// </summary>
        public const byte TYPE_MIN = (byte)0;
        /// <summary>
        /// Number of Types = 0x12 is the last in the list
        /// </summary>
        public const byte TYPE_MAX = (byte)18;

        /// <param name="types">the types array to be resolved</param>
        /// <exception cref="ArgumentException">
        ///             if types is null,
        ///             if the first or last types are incorrect,
        ///             if there is an illegal type value.</exception>
        public BidiAlgorithm(byte[] types)
        {
            // The types are cloned, so later edits to the caller's array do not affect this
            // instance. With this constructor the paragraph level stays Unknown and is detected
            // from the first strong type.
            CheckParagraph(types);
            initialTypes = (byte[])types.Clone();
            SetClassResolvedLevels();
        }

        /// <summary>
        /// Bidi object supporting class resolved levels.
        /// </summary>
        /// <param name="types">the types array to be resolved</param>
        /// <param name="paragraphEmbeddingLevel">the desired paragraph level -  likely values 1, 0, -1(autodetect) </param>
        /// <exception cref="ArgumentException">
        ///             if types is null,
        ///             if the first or last types are incorrect,
        ///             if there is an illegal type value.</exception>
        public BidiAlgorithm(byte[] types, ParagraphEmbeddingLevel paragraphEmbeddingLevel)
        {
            CheckParagraph(types);
            initialTypes = (byte[])types.Clone();
            // A given level skips detection in SetClassResolvedLevels; passing Unknown gives the
            // same detection as the other constructor.
            defaultParagraphEmbeddingLevel = paragraphEmbeddingLevel;
            SetClassResolvedLevels();
        }

        /// <exception cref="ArgumentNullException">
        ///             if no trace hook if provided</exception>
        public static void SetTraceHook(BidiTraceHook hook)
        {
            // A null hook is rejected, so this method cannot clear a hook once one is set; the
            // hook is static and is shared by every instance.
            if (hook == null)
                throw new ArgumentNullException("hook");

            _hook = hook;
        }

        /// <summary>
        /// Returns the current trace hook.
        /// </summary>
        public static BidiTraceHook? GetTraceHook()
        {
            return _hook;
        }

        /// <summary>
        /// Performs all, bidi classes, implicit and explict, levels resolution.
        /// All resolution is contained in this method and only it is visible to a
        /// client.
        /// </summary>
        private void SetClassResolvedLevels()
        {
            // sampleLength starts as the full length, shrinks after X9, and is set back to the
            // full length by ApplyExplictLevels at the end.
            sampleLength = initialTypes.Length;
            workTypes = (byte[])initialTypes.Clone();
            TraceAll(BidiTraceHook.PHASE_INIT, 0, sampleLength);

            // Detection has to happen before the base level is written below, because the level
            // cast to int is the starting level of every character.
            if (defaultParagraphEmbeddingLevel == ParagraphEmbeddingLevel.Unknown)
                DetermineParagraphEmbeddingLevel();

            resolvedLevels = new int[sampleLength];
            SetLevels(0, sampleLength, (int)defaultParagraphEmbeddingLevel);
            TraceAll(BidiTraceHook.PHASE_BASELEVEL, 0, sampleLength);

            ExplicitLevelResolution();
            TraceAll(BidiTraceHook.PHASE_EXPLICIT, 0, sampleLength);

            // From here until ApplyExplictLevels, levels, workTypes and resolvedLevels are
            // compacted, and only their first sampleLength entries are meaningful.
            sampleLength = RemoveExplicitCodesAndBoundryNeutrals();
            TraceAll(BidiTraceHook.PHASE_EXPLICIT_REMOVED, 0, sampleLength);

            int previousLevel = (int)defaultParagraphEmbeddingLevel;
            int levelLimit;
            // Splits the compacted text into runs of equal level and resolves each run on its own.
            // A run's start and end types come from the higher of its level and its neighbour's
            // level, with the paragraph level used past either end. For example, with paragraph
            // level 0 and levels 0,0,1,1, the first run gets L before it and R after it (max(0,1)
            // = 1 is odd), and the second run gets R on both sides.
            for (int i = 0; i < sampleLength; i = levelLimit)
            {
                int currentLevel = resolvedLevels[i];
                byte levelType = GetExplicitLevelType(Math.Max(previousLevel, currentLevel));
                levelLimit = i + 1;
                while (levelLimit < sampleLength && resolvedLevels[levelLimit] == currentLevel)
                {
                    levelLimit++;
                }
                byte newLevelType = GetExplicitLevelType(Math.Max(levelLimit < sampleLength ? (int)resolvedLevels[levelLimit] : (int)defaultParagraphEmbeddingLevel, currentLevel));
                ResolveWeakTypes(i, levelLimit, currentLevel, levelType, newLevelType);
                TraceAll(BidiTraceHook.PHASE_WEAK, i, levelLimit);
                ResolveNeutralTypes(i, levelLimit, currentLevel, levelType, newLevelType);
                TraceAll(BidiTraceHook.PHASE_NEUTRAL, i, levelLimit);
                ResolveImplicitLevels(i, levelLimit, currentLevel);
                TraceAll(BidiTraceHook.PHASE_IMPLICIT, i, levelLimit);

                previousLevel = currentLevel;
            }

            // Puts the removed codes back, so the arrays once more line up index for index with
            // initialTypes.
            sampleLength = ApplyExplictLevels(sampleLength);
        }

        private void DetermineParagraphEmbeddingLevel()
        {
            // Scans for the first character typed L, AL or R (the constants 0, 4 and 3). Text with
            // no strong character, including empty text, is treated as left to right; AL or R
            // makes the paragraph right to left.
            int strongTypeFound = -1;
            for (int i = 0; i < sampleLength; i++)
            {
                byte t = initialTypes[i];
                if (t == (byte)0 || t == (byte)4 || t == (byte)3)
                {
                    strongTypeFound = t;
                    break;
                }
            }
            if (strongTypeFound == -1)
            {
                defaultParagraphEmbeddingLevel = ParagraphEmbeddingLevel.LeftToRight;
                return;
            }
            if (strongTypeFound == (byte)0)
            {
                defaultParagraphEmbeddingLevel = ParagraphEmbeddingLevel.LeftToRight;
                return;
            }
            else
            {
                defaultParagraphEmbeddingLevel = ParagraphEmbeddingLevel.RightToLeft;
                return;
            }
        }

        /// <summary>
        /// X1-X8 of UAX#9: defines level transitions and overrides.
        /// </summary>
        private void ExplicitLevelResolution()
        {
            // GetLevelRuns works on the original types, explicit codes included, and its results
            // are copied into resolvedLevels index for index.
            levels = GetLevelRuns(initialTypes, (int)defaultParagraphEmbeddingLevel);

            int i = 0;
            while (i < sampleLength)
            {
                int level = levels[i];

                // Bit 7 marks an override: the flag is stripped and the character's type is forced
                // to match the level's direction, so 129 becomes level 1 with type R.
                if ((level & 128) != 0)
                {
                    level &= 127;
                    workTypes[i] = GetExplicitLevelType(level);
                }
                resolvedLevels[i] = level;
                i++;
            }
        }

        /// <summary>
        /// X9 of UAX#9: removes RLE, LRE, RLO, LRO, PDF and BN.
        /// </summary>
        /// <returns>The new length of the arrays.
        /// </returns>
        private int RemoveExplicitCodesAndBoundryNeutrals()
        {

            // Compacts in place: i trails j, so each kept entry moves to the same index or an
            // earlier one and nothing unread is overwritten. The decision reads initialTypes,
            // because an override may already have rewritten workTypes. For example, types [L,
            // RLE, R, PDF] keep entries 0 and 2 and the method returns 2.
            int i = 0;
            for (int j = 0; j < sampleLength; j++)
            {
                byte typeAtJ = initialTypes[j];
                switch (typeAtJ)
                {
                    case BidiAlgorithm.RLE:
                    case BidiAlgorithm.LRE:
                    case BidiAlgorithm.RLO:
                    case BidiAlgorithm.LRO:
                    case BidiAlgorithm.PDF:
                    case BidiAlgorithm.BN:
                        {
                            break;
                        }

                    default:
                        {
                            levels[i] = levels[j];
                            workTypes[i] = workTypes[j];
                            resolvedLevels[i] = resolvedLevels[j];
                            i++;
                            break;
                        }

                }
            }

            return i;
        }

        /// <summary>
        /// Reinserts the explicit codes and boundary neutrals removed earlier,
        /// giving them the level of the preceding character.
        /// </summary>
        /// <param name="length">
        /// </param>
        /// <returns>the new length of the three arrays, maybe the same.
        /// </returns>
        private int ApplyExplictLevels(int length)
        {
            // Walks the original indexes from the end, so each kept entry is pulled from the
            // compacted tail before anything lower is overwritten. Removed codes get back their
            // original type, level 0, and a resolved level of -1 as a marker. Continuing [L, RLE,
            // R, PDF] with compact length 2: index 3 is marked, index 2 takes compact entry 1,
            // index 1 is marked, and index 0 takes entry 0.
            int removedCodesCount = initialTypes.Length;
            while (--removedCodesCount >= 0)
            {
                byte initialType = initialTypes[removedCodesCount];
                switch (initialType)
                {
                    case BidiAlgorithm.RLE:
                    case BidiAlgorithm.LRE:
                    case BidiAlgorithm.RLO:
                    case BidiAlgorithm.LRO:
                    case BidiAlgorithm.PDF:
                    case BidiAlgorithm.BN:
                        {
                            levels[removedCodesCount] = 0;
                            workTypes[removedCodesCount] = initialType;
                            resolvedLevels[removedCodesCount] = -1;
                            break;
                        }

                    default:
                        {
                            length--;
                            levels[removedCodesCount] = levels[length];
                            workTypes[removedCodesCount] = workTypes[length];
                            resolvedLevels[removedCodesCount] = resolvedLevels[length];
                            break;
                        }
                }
            }

            // A marker at index 0 has no predecessor, so it takes the paragraph level.
            if (resolvedLevels.Length > 0 && resolvedLevels[0] == -1)
            {
                resolvedLevels[0] = (int)defaultParagraphEmbeddingLevel;
            }
            int i;
            // Markers inherit the level of the character before them, working left to right so
            // that a chain of codes all picks up the same level.
            for (i = 1; i < initialTypes.Length; i++)
            {
                if (resolvedLevels[i] == -1)
                {
                    resolvedLevels[i] = resolvedLevels[i - 1];
                }
            }

            // Returns the full original length, which SetClassResolvedLevels stores back into
            // sampleLength.
            return initialTypes.Length;
        }

        /// <returns>the embedding level of each character, with the override flag in bit 7.
        /// </returns>
        private static int[] GetLevelRuns(byte[] explicitTypes, int paragraphEmbeddingLevel)
        {
            int sampleLength = explicitTypes.Length;
            int[] levels = new int[sampleLength];
            // Stack of levels saved by each accepted embedding or override and restored by the
            // matching PDF; it has 62 slots, and only levels below 62 are pushed.
            int[] levelStack = new int[62];

            // runCount counts refused codes so that later PDFs cancel them before popping; once it
            // is above zero, every further embedding code is also counted rather than accepted.
            // overflowAlmostCounter counts codes refused while the level was 60.
            int stackCounter = 0;
            int runCount = 0;
            int overflowAlmostCounter = 0;
            int previousLevel = paragraphEmbeddingLevel;
            int currentLevel = paragraphEmbeddingLevel;

            for (int i = 0; i < sampleLength; i++)
            {
                // Each character first gets the level in force before it. An accepted code then
                // overwrites its own entry with the new level, while a PDF keeps the level it
                // closes.
                levels[i] = currentLevel;
                byte currentClass = explicitTypes[i];
                switch (currentClass)
                {
                    case BidiAlgorithm.RLE:
                    case BidiAlgorithm.RLO:
                    case BidiAlgorithm.LRE:
                    case BidiAlgorithm.LRO:
                        if (runCount == 0)
                        {
                            int newLevel;
                            // RLE and RLO go to the next odd level above the current one, and LRE
                            // and LRO to the next even one: from 0 they give 1 and 2, and from 1
                            // they give 3 and 2.
                            if (currentClass == BidiAlgorithm.RLE || currentClass == BidiAlgorithm.RLO)
                                newLevel = ((previousLevel + 1) | 1);
                            else
                                newLevel = ((previousLevel + 2) & (-2));

                            if (newLevel < 62)
                            {

                                levelStack[stackCounter] = currentLevel;
                                stackCounter++;
                                previousLevel = newLevel;

                                // Overrides store the level with bit 7 set (1 | 128 = 129), which
                                // ExplicitLevelResolution later strips.
                                if ((currentClass == BidiAlgorithm.RLO) || (currentClass == BidiAlgorithm.LRO))
                                    currentLevel = (byte)(newLevel | 128);
                                else
                                    currentLevel = newLevel;

                                levels[i] = currentLevel;
                                break;
                            }
                            else if (previousLevel == 60)
                            {
                                overflowAlmostCounter++;
                                break;
                            }
                        }
                        runCount++;
                        break;

                    case BidiAlgorithm.PDF:
                        // A PDF first cancels a refused code, then one refused at level 60 (not
                        // while previousLevel is 61), and only otherwise pops the stack. The
                        // popped value may carry the override bit, which is masked off for
                        // previousLevel.
                        if (runCount > 0)
                            runCount--;
                        else if ((overflowAlmostCounter > 0) && (previousLevel != 61))
                            overflowAlmostCounter--;
                        else if (stackCounter > 0)
                        {
                            stackCounter--;
                            currentLevel = levelStack[stackCounter];
                            previousLevel = (byte)(currentLevel & 127);
                        }
                        break;

                    case BidiAlgorithm.B:
                        {
                            // A paragraph separator clears the stack and both counters, returns to
                            // the paragraph level, and is itself given that level.
                            stackCounter = 0;
                            runCount = 0;
                            overflowAlmostCounter = 0;
                            currentLevel = paragraphEmbeddingLevel;
                            previousLevel = paragraphEmbeddingLevel;
                            levels[i] = paragraphEmbeddingLevel;
                            break;
                        }

                    default:
                        break;
                }
            }

            return levels;
        }

        /// <summary>
        /// W1-W7 of UAX#9: resolves the weak types of a level run.
        /// </summary>
        private void ResolveWeakTypes(int start, int limit, int level, byte sor, byte eor)
        {
            // ChangeTypes only checks the run: explicit codes and BN must already have been
            // removed, or it throws.
            ChangeTypes(start, limit, new byte[]{BidiAlgorithm.L, BidiAlgorithm.R, BidiAlgorithm.AL, BidiAlgorithm.EN, BidiAlgorithm.ES, BidiAlgorithm.ET, BidiAlgorithm.AN, BidiAlgorithm.CS, BidiAlgorithm.B, BidiAlgorithm.S, BidiAlgorithm.WS, BidiAlgorithm.ON, BidiAlgorithm.NSM});

            // W1: a non-spacing mark takes the type of the last character that is not a mark, or
            // sor at the start of the run, so sor R followed by NSM NSM gives R R.
            byte preceedingCharacterType = sor;
            byte currentCharacterType;
            for (int i = start; i < limit; i++)
            {
                currentCharacterType = workTypes[i];
                if (currentCharacterType == BidiAlgorithm.NSM)
                    workTypes[i] = preceedingCharacterType;
                else
                    preceedingCharacterType = currentCharacterType;
            }

            // W2: each EN looks back within the run to the nearest L, R or AL and becomes AN only
            // if that is AL; sor is not consulted.
            for (int i = start; i < limit; i++)
            {
                if (workTypes[i] == BidiAlgorithm.EN)
                {
                    for (int j = i - 1; j >= start; j--)
                    {
                        byte t = workTypes[j];
                        if (t == BidiAlgorithm.L || t == BidiAlgorithm.R)
                            break;

                        if (t == BidiAlgorithm.AL)
                        {
                            workTypes[i] = BidiAlgorithm.AN;
                            break;
                        }
                    }
                }
            }

            // W3: once W2 has used them, AL types become R.
            for (int i = start; i < limit; i++)
            {
                if (workTypes[i] == BidiAlgorithm.AL)
                    workTypes[i] = BidiAlgorithm.R;
            }

            // W4: the loop skips the first and last positions so that both neighbours exist. A
            // single ES or CS between two EN becomes EN, and a CS between two AN becomes AN, so
            // 1,5 typed EN CS EN gives EN EN EN.
            for (int i = start + 1; i < limit - 1; i++)
            {
                if ((workTypes[i] == BidiAlgorithm.ES) || (workTypes[i] == BidiAlgorithm.CS))
                {
                    byte prevType = workTypes[i - 1];
                    byte succType = workTypes[i + 1];
                    if ((prevType == BidiAlgorithm.EN) && (succType == BidiAlgorithm.EN))
                    {
                        workTypes[i] = BidiAlgorithm.EN;
                    }

                    else if ((workTypes[i] == BidiAlgorithm.CS) && (prevType == BidiAlgorithm.AN) && (succType == BidiAlgorithm.AN))
                    {
                        workTypes[i] = BidiAlgorithm.AN;
                    }
                }
            }

            // W5: a run of ET becomes EN when the type before it is EN, or failing that the type
            // after it, with sor or eor at the run's edges; i then jumps past the run.
            for (int i = start; i < limit; i++)
            {
                if (workTypes[i] == BidiAlgorithm.ET)
                {
                    int runstart = i;
                    int runlimit = FindRunLimit(runstart, limit, new byte[]{BidiAlgorithm.ET});
                    byte t = runstart == start ? sor : workTypes[runstart - 1];
                    if (t != BidiAlgorithm.EN)
                        t = runlimit == limit ? eor : workTypes[runlimit];
                    if (t == BidiAlgorithm.EN)
                        SetTypes(runstart, runlimit, BidiAlgorithm.EN);
                    i = runlimit;
                }
            }

            // W6: separators and terminators still unresolved become ON.
            for (int i = start; i < limit; i++)
            {
                byte t = workTypes[i];
                if (t == BidiAlgorithm.ES || t == BidiAlgorithm.ET || t == BidiAlgorithm.CS)
                    workTypes[i] = BidiAlgorithm.ON;
            }

            // W7: an EN whose nearest preceding L or R in the run is L, or whose sor is L when
            // there is none, becomes L; an EN after R stays EN.
            for (int i = start; i < limit; i++)
            {
                if (workTypes[i] == BidiAlgorithm.EN)
                {
                    byte prevStrongType = sor;
                    for (int j = i - 1; j >= start; j--)
                    {
                        byte t = workTypes[j];
                        if (t == BidiAlgorithm.L || t == BidiAlgorithm.R)
                        {
                            prevStrongType = t;
                            break;
                        }
                    }
                    if (prevStrongType == BidiAlgorithm.L)
                        workTypes[i] = BidiAlgorithm.L;
                }
            }
        }

        /// <summary>
        /// N1-N2 of UAX#9: resolves the neutral types of a level run. Within this
        /// scope, bidirectional types EN and AN are treated as R.
        /// </summary>
        private void ResolveNeutralTypes(int start, int limit, int level, byte sor, byte eor)
        {
            // Weak resolution must have left only these types, so any AL, NSM, separator or
            // terminator still present throws here.
            ChangeTypes(start, limit, new byte[]{BidiAlgorithm.L, BidiAlgorithm.R, BidiAlgorithm.EN, BidiAlgorithm.AN, BidiAlgorithm.B, BidiAlgorithm.S, BidiAlgorithm.WS, BidiAlgorithm.ON});
            int index = start;
            while (index < limit)
            {
                byte t = workTypes[index];
                // Finds each maximal run of B, S, WS and ON. The type on each side is sor or eor
                // at the run's edges, and EN or AN there count as R.
                if (t == BidiAlgorithm.WS || (t == BidiAlgorithm.ON || t == BidiAlgorithm.B || t == BidiAlgorithm.S))
                {
                    int runstart = index;
                    int runlimit = FindRunLimit(runstart, limit, new byte[]{BidiAlgorithm.B, BidiAlgorithm.S, BidiAlgorithm.WS, BidiAlgorithm.ON});
                    byte lt = runstart == start ? sor : workTypes[runstart - 1];
                    switch (lt)
                    {
                        case BidiAlgorithm.L:
                            {
                                break;
                            }

                        case BidiAlgorithm.EN:
                        case BidiAlgorithm.AN:
                            {
                                lt = BidiAlgorithm.R;
                                break;
                            }
                    }
                    byte rt = runlimit == limit ? eor : workTypes[runlimit];
                    switch (rt)
                    {
                        case BidiAlgorithm.L:
                            {
                                break;
                            }

                        case BidiAlgorithm.EN:
                        case BidiAlgorithm.AN:
                            {
                                rt = BidiAlgorithm.R;
                                break;
                            }
                    }

                    byte newType;
                    // N1/N2: matching sides give that direction, and otherwise the run takes the
                    // direction of its embedding level. For example, R WS AN gives R, while L WS R
                    // at level 0 gives L.
                    if (lt == rt)
                    {
                        newType = lt;
                    }

                    else
                    {
                        newType = GetExplicitLevelType(level);
                    }
                    SetTypes(runstart, runlimit, newType);
                    // index lands on the run's limit and the increment below steps past it;
                    // FindRunLimit stopped there because that character is not neutral.
                    index = runlimit;
                }
                index++;
            }
        }

        private void ResolveImplicitLevels(int start, int limit, int level)
        {
            ChangeTypes(start, limit, new byte[]{BidiAlgorithm.L, BidiAlgorithm.R, BidiAlgorithm.EN, BidiAlgorithm.AN});
            // I1/I2 only ever raise levels. At an even level, R adds 1 and EN or AN add 2 (the
            // tests against 0 and 3 are L and R); at an odd level, everything but R adds 1. For
            // example, EN at level 0 ends at 2, and L at level 1 ends at 2.
            if ((level & 1) == 0)
            {
                for (int i = start; i < limit; i++)
                {
                    byte t = workTypes[i];
                    if (t != 0)
                    {
                        if (t == 3)
                            resolvedLevels[i]++;
                        else
                            resolvedLevels[i] += 2;
                    }
                }
            }
            else
            {
                for (int i = start; i < limit; i++)
                {
                    if (workTypes[i] != 3)
                    {
                        resolvedLevels[i]++;
                    }
                }
            }
        }

        /// <summary>
        /// L1. On each line, reset the embedding level of the following characters to
        /// the paragraph embedding level:
        /// 1. segment separators,
        /// 2. paragraph separators,
        /// 3. any sequence of whitespace characters and/or isolate formatting
        /// characters (LRI, RLI, FSI, PDI) preceding a segment separator or paragraph
        /// separator, and
        /// 4. any sequence of white space characters and/or isolate formatting
        /// characters (LRI, RLI, FSI, PDI) at the end of the line.
        /// </summary>
        public int[] GetLevels(int[] linebreaks)
        {
            // Line breaks must be strictly increasing and must end at the full text length, which
            // sampleLength holds again after construction.
            CheckLineBreaks(linebreaks, sampleLength);
            // Works on a copy, so resolvedLevels stays unchanged for calls with other line breaks.
            int[] result = (int[])resolvedLevels.Clone();

            // Segment and paragraph separators drop to the paragraph level along with the
            // whitespace right before them; IsWhitespace also counts the explicit codes and BN.
            for (int i = 0; i < result.Length; i++)
            {
                byte c = initialTypes[i];
                if (c == BidiAlgorithm.S || c == BidiAlgorithm.B)
                {
                    result[i] = (int)defaultParagraphEmbeddingLevel;
                    for (int j = i - 1; j >= 0; j--)
                    {
                        if (!IsWhitespace(initialTypes[j]))
                            break;
                        result[j] = (int)defaultParagraphEmbeddingLevel;
                    }
                }
            }
            int fromPosition = 0;
            // The trailing whitespace of each line drops to the paragraph level, and the backward
            // scan never crosses the line's start. With breaks [5, 9], positions 4, 3, ... and
            // then 8, 7, ... are examined until a type that is not whitespace.
            for (int k = 0; k < linebreaks.Length; k++)
            {
                int linebreak = linebreaks[k];
                for (int j = linebreak - 1; j >= fromPosition; j--)
                {
                    if (!IsWhitespace(initialTypes[j]))
                        break;
                    result[j] = (int)defaultParagraphEmbeddingLevel;
                }
                fromPosition = linebreak;
            }
            TraceLineLevels(linebreaks, result);
            return result;
        }

        /// <returns>a reordering array.
        /// </returns>
        public int[] GetReordering(int[] linebreaks)
        {
            // The result gives, for each visual position, the logical index shown there, computed
            // line by line.
            CheckLineBreaks(linebreaks, sampleLength);
            int[] levels = GetLevels(linebreaks);
            return ComputeLevelReordering(levels, linebreaks);
        }

        /// <summary>
        /// Does the re-ordering.
        /// </summary>
        /// <param name="levels">Principle level for each array.
        /// </param>
        /// <param name="linebreaks">Segments on which to apply the reordering
        /// </param>
        /// <returns>it returns reordered indexes.
        /// </returns>
        private static int[] ComputeLevelReordering(int[] levels, int[] linebreaks)
        {
            // Each line's slice of levels is reordered on its own and shifted back by the line's
            // start, so no character moves across a line break.
            int[] result = new int[levels.Length];
            int start = 0;
            for (int i = 0; i < linebreaks.Length; i++)
            {
                int limit = linebreaks[i];
                int l = limit - start;
                int[] subarray = new int[l];
                System.Array.Copy(levels, start, subarray, 0, subarray.Length);

                int[] temporaryResult = ComputeMultilineReordering(subarray);
                for (int j = 0; j < temporaryResult.Length; j++)
                {
                    result[start + j] = temporaryResult[j] + start;
                }
                start = limit;
            }

            return result;
        }

        /// <returns>a permuation of the order</returns>
        private static int[] ComputeMultilineReordering(int[] levels)
        {
            int length = levels.Length;
            int[] indexMap = new int[length];

            for (int i = 0; i < length; i++)
            {
                indexMap[i] = i;
            }

            // lowestOddLevel starts at 63 so that the first odd level seen replaces it. If there
            // is no odd level, the loop below runs only when some level is 63 or more.
            int highestLevel = 0;
            int lowestOddLevel = 63;
            for (int i = 0; i < length; i++)
            {
                int level = levels[i];
                if (level > highestLevel)
                    highestLevel = level;
                if (((level & 1) != 0) && (level < lowestOddLevel))
                    lowestOddLevel = level;
            }

            // L2: from the highest level down to the lowest odd one, each maximal run at or above
            // the current level is reversed in place. For levels 0,1,1,2,0, pass 2 reverses only
            // index 3 and pass 1 reverses indexes 1 to 3, giving 0,3,2,1,4.
            for (int j = highestLevel; j >= lowestOddLevel; j--)
            {
                for (int i = 0; i < length; i++)
                {
                    if (levels[i] >= j)
                    {

                        int start = i;
                        int limit = i + 1;
                        while ((limit < length) && (levels[limit] >= j))
                        {
                            limit++;
                        }

                        for (int end = limit - 1; start < end; start++, end--)
                        {
                            int temporary = indexMap[start];
                            indexMap[start] = indexMap[end];
                            indexMap[end] = temporary;
                        }

                        // i jumps to the run's limit; that entry is below j or past the end, so
                        // skipping it misses no run.
                        i = limit;
                    }
                }
            }

            return indexMap;
        }

        /// <summary>
        /// Returns the paragraph embedding level.
        /// </summary>
        /// <returns>the base level
        /// </returns>
        public ParagraphEmbeddingLevel GetBaseLevel()
        {
            // After construction this holds the given or detected level; autodetection always
            // replaces Unknown.
            return defaultParagraphEmbeddingLevel;
        }

        private static bool IsWhitespace(byte biditype)
        {
            // Explicit codes and BN count as whitespace along with WS, so GetLevels resets them
            // together with the spaces around them.
            switch (biditype)
            {
                case BidiAlgorithm.RLE:
                case BidiAlgorithm.LRE:
                case BidiAlgorithm.RLO:
                case BidiAlgorithm.LRO:
                case BidiAlgorithm.PDF:
                case BidiAlgorithm.BN:
                case BidiAlgorithm.WS:
                    {
                        return true;
                    }

                default:
                    {
                        return false;
                    }
            }
        }

        private static byte GetExplicitLevelType(int level)
        {
            // Odd levels are right to left and even levels left to right: 3 gives R and 2 gives L.
            if ((level & 1) != 0)
                return BidiAlgorithm.R;

            return BidiAlgorithm.L;
        }

        /// <summary>
        /// Finds the limit of the run started by the charcter at the specified
        /// position with the specified types.
        /// </summary>
        private int FindRunLimit(int index, int limit, byte[] validSet)
        {
            // Starts one before index so that the first pass checks index itself. It returns the
            // first position whose type is outside validSet, the array length if that is reached,
            // or limit when the run gets that far.
            index--;

            while (index < limit)
            {
                index++;
                if (index == workTypes.Length)
                    return index;

                byte currentCharType = workTypes[index];

                bool isValidType = false;
                for (int k = 0; k < validSet.Length; k++)
                {
                    if (currentCharType == validSet[k])
                    {
                        isValidType = true;
                        break;
                    }
                }

                if (!isValidType)
                    return index;
            }

            return limit;
        }

        /// <summary>
        /// Sets all types between start (inclusive) and limit (exclusive) to newType.
        /// </summary>
        /// <param name="start">the lower index bound
        /// </param>
        /// <param name="limit">the upper index bound not included
        /// </param>
        /// <param name="newType">the new type
        /// </param>
        private void SetTypes(int start, int limit, byte newType)
        {
            int index = start;
            while (index < limit)
            {
                workTypes[index] = newType;
                index++;
            }
        }

        /// <summary>
        /// Sets all levels between start (inclusive) and limit (exclusive) to newLevel.
        /// </summary>
        private void SetLevels(int start, int limit, int newLevel)
        {
            int index = start;
            while (index < limit)
            {
                resolvedLevels[index] = newLevel;
                index++;
            }
        }

        /// <summary>
        /// Verifies that all types between start (inclusive) and limit (exclusive)
        /// are in the valid set.
        /// </summary>
        private void ChangeTypes(int start, int limit, byte[] validTypes)
        {
            // Despite its name, this method changes nothing: it throws a plain Exception naming
            // the first type outside validTypes, labelled through typenames.
            int currentIndex = start;
            while (currentIndex < limit)
            {
                byte currentType = workTypes[currentIndex];
                bool isValidType = false;
                for (int i = 0; i < validTypes.Length; i++)
                {
                    if (currentType == validTypes[i])
                    {
                        isValidType = true;
                        break;
                    }
                }
                if (!isValidType)
                {
                    throw new Exception("invalid bidi code " + typenames[currentType] + " present in assertOnly at position " + currentIndex);
                }
                currentIndex++;
            }
        }

        /// <summary>
        /// Verifies that the values in the array are all valid.
        /// </summary>
        private static void CheckParagraph(byte[] types)
        {
            // A null array is reported as ArgumentException, not ArgumentNullException.
            if (types == null)
                throw new ArgumentException("types is null");

            int i;
            for (i = 0; i < types.Length; i++)
            {
                if (types[i] < (byte)0 || types[i] > (byte)18)
                {
                    throw new ArgumentException("illegal type value at " + i + ": " + types[i]);
                }
            }

            // A B is allowed only in the last position, so each instance covers exactly one
            // paragraph.
            for (i = 0; i < types.Length - 1; i++)
            {
                if (types[i] == BidiAlgorithm.B)
                {
                    throw new ArgumentException("B type before end of paragraph at index: " + i);
                }
            }
        }

        /// <summary>
        /// Confirms that the linebreaks array is valid on lines.
        /// </summary>
        /// <exception cref="ArgumentException">
        /// if the linebreaks array does not meet the criterion
        /// </exception>
        private static void CheckLineBreaks(int[] linebreaks, int textLength)
        {
            // For 9 characters, [5, 9] passes, while [5, 5, 9] or [5, 8] throw; an empty array
            // passes only for empty text.
            int prev = 0;
            for (int i = 0; i < linebreaks.Length; i++)
            {
                int linebreak = linebreaks[i];
                if (linebreak <= prev)
                    throw new ArgumentException("bad linebreak: " + linebreak + " at index: " + i);

                prev = linebreak;
            }
            if (prev != textLength)
                throw new ArgumentException("last linebreak must be at " + textLength);
        }

        /// <summary>
        /// BidiTraceHook
        /// </summary>
        public abstract class BidiTraceHook
        {
            /// <summary>
            /// PHASE_INIT
            /// </summary>
            public static int PHASE_INIT = 0;
            /// <summary>
            /// PHASE_BASELEVEL
            /// </summary>
            public static int PHASE_BASELEVEL = 1;
            /// <summary>
            /// PHASE_EXPLICIT
            /// </summary>
            public static int PHASE_EXPLICIT = 2;
            /// <summary>
            /// PHASE_EXPLICIT_REMOVED
            /// </summary>
            public static int PHASE_EXPLICIT_REMOVED = 3;
            /// <summary>
            /// PHASE_WEAK
            /// </summary>
            public static int PHASE_WEAK = 4;
            /// <summary>
            /// PHASE_NEUTRAL
            /// </summary>
            public static int PHASE_NEUTRAL = 5;
            /// <summary>
            /// PHASE_IMPLICIT
            /// </summary>
            public static int PHASE_IMPLICIT = 6;

            /// <summary>
            /// display
            /// </summary>
            /// <param name="phase"></param>
            /// <param name="start"></param>
            /// <param name="limit"></param>
            /// <param name="paragraphEmbeddingLevel"></param>
            /// <param name="initialTypes"></param>
            /// <param name="embeddings"></param>
            /// <param name="resultTypes"></param>
            /// <param name="resultLevels"></param>
            public abstract void display(int phase, int start, int limit, int paragraphEmbeddingLevel, byte[] initialTypes,
                int[] embeddings, byte[] resultTypes, int[] resultLevels);

            /// <summary>
            /// displayLineLevels
            /// </summary>
            public abstract void displayLineLevels(int paragraphEmbeddingLevel, byte[] initialTypes,
                int[] embeddings, int[] linebreaks, int[] resolvedLevels, int[] lineLevels);

            /// <summary>
            /// message
            /// </summary>
            public abstract void message(string msg);
        }

        /// <summary>
        /// The caller's types as cloned at construction. No phase writes to this array, and both X9
        /// and its reversal decide from it.
        /// </summary>
        private readonly byte[] initialTypes;
        /// <summary>
        /// Embedding levels from GetLevelRuns with the override bit included; they are handed to
        /// the trace hook as embeddings.
        /// </summary>
        private int[] levels;
        /// <summary>
        /// Count of entries currently in use; it is smaller than the array lengths only while the
        /// explicit codes are removed.
        /// </summary>
        private int sampleLength;
        /// <summary>
        /// Types being resolved, rewritten in place phase by phase.
        /// </summary>
        private byte[] workTypes;
        /// <summary>
        /// Unknown until a constructor argument or detection sets it.
        /// </summary>
        private ParagraphEmbeddingLevel defaultParagraphEmbeddingLevel = ParagraphEmbeddingLevel.Unknown;
        /// <summary>
        /// Final level per character once construction is done; GetLevels copies it before
        /// adjusting it for lines.
        /// </summary>
        private int[] resolvedLevels;

        /// <summary>
        /// Indexed by type value, so the order must match the constants from L = 0 through ON = 18.
        /// </summary>
        public static readonly string[] typenames = new string[]{"L", "LRE", "LRO", "R", "AL", "RLE", "RLO", "PDF", "EN", "ES", "ET", "AN", "CS", "NSM", "BN", "B", "S", "WS", "ON"};

        /// <summary>
        /// Static, so a hook set once is called for every instance created afterwards.
        /// </summary>
        private static BidiTraceHook? _hook = null;

        /// <summary>
        /// Does nothing without a hook; otherwise it passes the live arrays themselves, not copies.
        /// </summary>
        private void TraceAll(int phase, int start, int limit)
        {
            if (_hook != null)
            {
                _hook.display(phase, start, limit, (int)defaultParagraphEmbeddingLevel, initialTypes, levels, workTypes, resolvedLevels);
            }
        }

        /// <summary>
        /// Called once per GetLevels call, with the line-adjusted levels next to the unadjusted
        /// ones.
        /// </summary>
        private void TraceLineLevels(int[] linebreaks, int[] lineLevels)
        {
            if (_hook != null)
            {
                _hook.displayLineLevels((int)defaultParagraphEmbeddingLevel, initialTypes, levels, linebreaks, resolvedLevels, lineLevels);
            }
        }
    }
}
