/*
 * Encodes formula token lists into the BIFF stream and decodes them back. Writing hands each token
 * to the serializer the RecordManager registers for its id, except IfToken and ArrayToken. For
 * those two it writes the branches itself, reserving four-byte attribute slots and back-patching
 * them with jump distances once the later bytes exist. Reading collects tokens up to an end
 * position, recursing into if and array branches by those distances. It attaches queued space
 * tokens to the next real token as whitespace strings. Each patch seeks back and then jumps to the
 * stream end, so writing must happen at the end of the stream.
 */
using System;
using System.Collections;
using System.IO;
using GrapeCity.SharpCells.Implementation.Formulas;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Summary description for FormulaSerializer.
	/// </summary>
	internal class FormulaSerializer
	{
        private const char charSpace = ' ';
        private const char charEnter = '\n';

        #region отдача значения

        /// <summary>
        /// A parsed formula is re-encoded from its tokens; an unparsed one has its stored bytes
        /// copied unchanged.
        /// </summary>
        public void Write(RecordManager manager, Formula2 formula)
        {
            if (formula.IsParsed)
                WriteParsed(manager, formula);
            else
                WriteRaw(manager, formula);
        }

        /// <summary>Writes a token list; ParsedFormula.Data encodes itself through it.</summary>
        internal void Write(RecordManager manager, IList tokens)
        {
            this.WriteTokens(manager, new FormulaWriteContext(), tokens);
        }

        private void WriteParsed(RecordManager context, Formula2 formula)
        {
            FormulaWriteContext info = new FormulaWriteContext();
            this.WriteTokens(context, info, formula.Tokens);
        }

        private void WriteRaw(RecordManager context, Formula2 f)
        {
            // Writes all of Data, which can exceed FormulaLength when it came from a record with
            // trailing bytes.
            context.BinaryWriter.Write(f.Data.Data);
        }

        /// <summary>
        /// Each ordinary token is preceded by its spacing entries. An unregistered token id throws
        /// ApplicationException, leaving the bytes already written in the stream.
        /// </summary>
        private void WriteTokens(RecordManager context, FormulaWriteContext info, IList tokens)
        {
            FormulaTokenSerializer writer = null;

            foreach (FormulaToken token in tokens)
            {
                if (token is IfToken)
                {
                    WriteIf(context, info, (IfToken)token);
                    continue;
                }

                if (token is ArrayToken)
                {
                    WriteArray(context, info, (ArrayToken)token);
                    continue;
                }

                writer = context.GetFormulaTokenSerializer(token.Id);
                if(writer != null)
                {
                    WriteSpaces(context, token);
                }
				
				if(writer == null)
					throw new ApplicationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, ResourceStrings.GetString("FormulaWriteError"), token.Id.ToString(), string.Empty));

				writer.Write(context, info, token);
            }
        }
         
        /// <summary>
        /// Layout: slot A, true tokens, slot B, false tokens, the if token's spacing, slot C, three
        /// fixed bytes, and a trailing zero. Worked case with 5 true bytes and 7 false bytes: A
        /// gets 9 (the 5 bytes plus B's 4). B gets 14 (7 + 4 + 3). C gets 3, so B and C both land
        /// just after the fixed bytes.
        /// </summary>
        private void WriteIf(RecordManager context, FormulaWriteContext info, IfToken f)
        {
            BinaryWriter bw = context.BinaryWriter;
            long posTrue = this.ReserveAttribute(context);
            this.WriteTokens(context, info, f.TrueTokens);
            // B must be reserved before A is patched, so that A's distance includes B's four
            // bytes.
            long posFalse = this.ReserveAttribute(context);
            this.WriteAttribute(context, posTrue, FormulaAttributes.AttrType.If);
            this.WriteTokens(context, info, f.FalseTokens);
            WriteSpaces(context, f);
            long posEndOfIf = this.ReserveAttribute(context);
            bw.Write(new byte[]{0x42, 0x03, 0x01});
            this.WriteAttribute(context, posFalse, FormulaAttributes.AttrType.Goto);
            this.WriteAttribute(context, posEndOfIf, FormulaAttributes.AttrType.Goto);
            // Written after the patches have moved the stream back to its end.
            bw.Write((byte)0);
        }
        
        /// <summary>
        /// Reserves four zero bytes and returns their start, for WriteAttribute or
        /// WriteArrayOffsets to fill later.
        /// </summary>
        private long ReserveAttribute(RecordManager context)
        {
            long pos = context.BinaryWriter.BaseStream.Position;
            context.BinaryWriter.Write(new byte[4]);
            return pos;
        }

        private void WriteAttribute(RecordManager context, long startPos, FormulaAttributes.AttrType type)
        {            
            BinaryWriter bw = context.BinaryWriter;
            // The distance runs from the end of the four-byte slot to the current position. It is
            // cast to ushort, so values above 65535 wrap.
            long d = context.BinaryWriter.BaseStream.Position - startPos - 4;
            
            bw.BaseStream.Seek(startPos, SeekOrigin.Begin);
            bw.Write((byte) 0x19);
            bw.Write((byte) type);
            bw.Write((ushort)d);
            // Returns to the stream end rather than to the earlier position; the two match only
            // while every write is appended.
            bw.BaseStream.Seek(0, SeekOrigin.End);
        }
        
        /// <summary>
        /// Layout: a header with the branch count, a table of count+1 ushort positions, then each
        /// branch's tokens followed by a four-byte slot. After that come three fixed bytes whose
        /// middle byte is count+1, and a trailing zero. Positions are relative to the table start.
        /// Worked case with two branches of 3 and 5 bytes: a 6-byte table and positions 6, 13, 22.
        /// </summary>
        private void WriteArray(RecordManager context, FormulaWriteContext info, ArrayToken token)
        {
            BinaryWriter bw = context.BinaryWriter;
            bw.Write((byte) 0x19);
            bw.Write((byte) 0x04);
            bw.Write((ushort)token.TokensArrays.Count);

            long startPosition = bw.BaseStream.Position;
            long[] positions = new long[token.TokensArrays.Count + 1];
            long[] offsets = new long[token.TokensArrays.Count];

            // Zeroed table, later overwritten by WriteArrayPositions.
            bw.Write(new byte[2*positions.Length]);

            for (int i = 0; i < token.TokensArrays.Count; i++)
            {
                positions[i] = bw.BaseStream.Position - startPosition;
                this.WriteTokens(context, info, (IList)token.TokensArrays[i]);

                // The array token's own spacing follows its last branch, before the final slot.
                if (i == token.TokensArrays.Count - 1)
                    WriteSpaces(context, token);

                offsets[i] = this.ReserveAttribute(context);
            }
            positions[positions.Length - 1] = bw.BaseStream.Position - startPosition;

            bw.Write(new byte[]{0x42, (byte)positions.Length, 0x64});
            
            // Both patches run after the fixed bytes are written, so each slot's distance reaches
            // past them.
            this.WriteArrayPositions(context, startPosition, positions);

            // refresh count of bytes for embedded arrays offsets
            this.WriteArrayOffsets(context, offsets);

            bw.Write((byte)0);
        }

        private void WriteArrayPositions(RecordManager context, long startPos, long[] positions)
        {
            BinaryWriter bw = context.BinaryWriter;
            bw.BaseStream.Seek(startPos, SeekOrigin.Begin);
            for (int i = 0; i < positions.Length; i++)
                bw.Write((ushort)positions[i]);

            bw.BaseStream.Seek(0, SeekOrigin.End);
        }

        /// <summary>
        /// Each slot is filled with a distance from its end to the current position. Continuing the
        /// example, the current position is start+25. The slot at start+9 gets 12 and the one at
        /// start+18 gets 3.
        /// </summary>
        private void WriteArrayOffsets(RecordManager context, long[] offsets)
        {
            BinaryWriter bw = context.BinaryWriter;
            long pos = bw.BaseStream.Position;
            for (int i = 0; i < offsets.Length; i++)
            {
                long d = pos - offsets[i] - 4;
                bw.BaseStream.Seek(offsets[i], SeekOrigin.Begin);

                bw.Write((byte)0x19);
                bw.Write((byte)0x08);
                bw.Write((ushort)d);
            }
            bw.BaseStream.Seek(0, SeekOrigin.End);
        }

        #endregion

        #region чтение формулы

        /// <summary>
        /// When parsedState is set, a failure while reading tokens is swallowed and the formula is
        /// kept as raw bytes instead. That fallback returns the stream to where the formula started
        /// and reads fullSize bytes from there.
        /// </summary>
        public Formula2 Read(RecordManager manager, Workbook3 workbook, int formulaSize, int fullSize, bool parsedState)
        {
            BinaryReader br = manager.BinaryReader;
            // Saved so the fallback can reread the same bytes raw.
            long formulaStart = br.BaseStream.Position;
            if (parsedState)
            {
                try
                {
                    FormulaWriteContext info = new FormulaWriteContext();
                    info.Start = br.BaseStream.Position;
                    // Marks the first byte after the token bytes, for serializers that read data
                    // placed there.
                    info.LastPostDataPosition = info.Start + formulaSize;
                    info.FormulaSize = formulaSize;
                    info.Workbook = workbook;

                    // Tokens are read until the stream reaches Start + formulaSize.
                    return new Formula2(this.ReadTokens(manager, info, info.Start + formulaSize), workbook);
                }
                catch (ApplicationException)
                {
                    // Only ApplicationException triggers the fallback; other exceptions propagate
                    // to the caller.
                    br.BaseStream.Seek(formulaStart, SeekOrigin.Begin);
                } // а далее обрабатываем Data array, а не Tokens
            }
            
            // If fewer than fullSize bytes remain, BinaryReader returns a shorter array;
            // FormulaLength still records formulaSize.
            byte[] data = br.ReadBytes(fullSize);

            FormulaData formulaData = new FormulaData(manager.BiffVersion, formulaSize, data);
            Formula2 f = new Formula2(formulaData, workbook);

            return f;
        }

        /// <summary>
        /// Stops at endPosition or when a serializer returns null. SpaceTokens never enter the
        /// result list; queued spacing is attached to the token that follows.
        /// </summary>
        private ArrayList ReadTokens(RecordManager context, FormulaWriteContext info, long endPosition)
        {
            ArrayList ret = new ArrayList();
            BinaryReader br = context.BinaryReader;

            while(br.BaseStream.Position < endPosition)
            {
                FormulaToken token = ReadToken(context, info);
                // The loop runs while the position is below endPosition, so a token that reads
                // past the end still counts.
                if (token == null) break;
                
                // only ptgParen deleting
                if (token is SpaceToken)
                    continue;

                // Branches are read before ApplySpaces. Spacing left queued after the last branch
                // token, where WriteIf and WriteArray put the container's own spacing, therefore
                // lands on this token.
                if (token is IfToken)
                    ReadIf(context, info, (IfToken)token);
                else if (token is ArrayToken)
                    ReadArray(context, info, (ArrayToken)token);

                ApplySpaces(info, token);

                ret.Add(token);
            }

            return ret;
        }

        /// <summary>
        /// Positions are used as absolute stream offsets with count+1 entries. Each branch ends
        /// four bytes before the next position, which skips the slot closing it.
        /// </summary>
        private void ReadArray(RecordManager context, FormulaWriteContext info, ArrayToken arr)
        {
            // 4 bytes for goto offet
            int size = arr.Positions.Length - 1;

            for(int i = 0; i < size; i++)
            {
                context.BinaryReader.BaseStream.Seek(arr.Positions[i], SeekOrigin.Begin);

                arr.TokensArrays.Add(
                    this.ReadTokens(context, info, arr.Positions[i + 1] - 4));
            }
            // After the last branch, skips the three fixed bytes and the trailing zero that
            // WriteArray appends.
            context.BinaryReader.BaseStream.Seek(arr.Positions[size], SeekOrigin.Begin);
            context.BinaryReader.ReadBytes(3);
            context.BinaryReader.ReadByte();
        }

        /// <summary>
        /// FalsePosition is treated as the end of slot B, so the true tokens end at its start. B's
        /// jump lands after slot C and the three fixed bytes, so the false tokens end 3 + 4 bytes
        /// before it. In the WriteIf example, the jump ends at 27 and the false tokens stop at 20.
        /// </summary>
        private void ReadIf(RecordManager context, FormulaWriteContext info, IfToken token)
        {
            token.TrueTokens = this.ReadTokens(context, info, token.FalsePosition - 4);
            
            long endOfIf = ReadAttributeEnd(context);

            token.FalseTokens = this.ReadTokens(context, info, endOfIf - 3 - 4);

            // Consumes slot C; then the fixed bytes and the trailing zero are skipped.
            ReadAttributeEnd(context);

            context.BinaryReader.ReadBytes(3);
            context.BinaryReader.ReadByte();
        }

        #region попытка вычисления длины if than else блока

        private static long ReadAttributeEnd(RecordManager context)
        {
            BinaryReader br = context.BinaryReader;
            br.ReadByte();
            br.ReadByte();
            // Adds the ushort distance to the position just after the four slot bytes. A slot at
            // 100 holding 14 gives 118.
            return (long)br.ReadUInt16() + br.BaseStream.Position;
        }

        #endregion

        private FormulaToken ReadToken(RecordManager context, FormulaWriteContext info)
        {
            FormulaTokenId id = (FormulaTokenId)context.BinaryReader.ReadByte();
            FormulaTokenSerializer reader = context.GetFormulaTokenSerializer(id);
            // An unknown id throws ApplicationException, which Read catches in parsed mode to fall
            // back to raw bytes.
            if (reader == null)
                throw new ApplicationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, ResourceStrings.GetString("FormulaReadError"), id.ToString(), "Can't find record serializer for this token."));
            
            FormulaToken f = reader.Read(context, info, id);
            return f;
        }

        private void ApplySpaces(FormulaWriteContext info, FormulaToken f)
        {
            // Drains the whole stack, so spacing never carries beyond one token. Entries pop in
            // reverse order of pushing.
            while(info.SpaceTokensStack.Count > 0)
		    {
                SpaceToken p = (SpaceToken)info.SpaceTokensStack.Pop();
                this.AddSpace(p, f.PreWhitespaces, f.PostWhitespaces);
		    }
        }

        //Currently support only for formula's spaces. 
        private void AddSpace(SpaceToken w, System.Collections.Specialized.StringCollection pre, System.Collections.Specialized.StringCollection post)
        {
            // Post kinds go to PostWhitespaces and every other known kind to PreWhitespaces, each
            // as SpaceCount spaces or line feeds. An unknown kind throws ApplicationException,
            // which also leads to the raw fallback in Read.
            switch (w.Space)
            {
                case SpaceToken.SpaceType.PostEnter:
                    post.Add(new string(charEnter, w.SpaceCount));
                break;
                case SpaceToken.SpaceType.PostSpace:
                    post.Add(new string(charSpace, w.SpaceCount));
                break;
                case SpaceToken.SpaceType.PreEnter:
                    pre.Add(new string(charEnter, w.SpaceCount));
                break;
                case SpaceToken.SpaceType.PreSpace:
                    pre.Add(new string(charSpace, w.SpaceCount));
                break;
                case SpaceToken.SpaceType.PreFormulaSpace:
                    pre.Add(new string(charSpace, w.SpaceCount));
                break;
                case SpaceToken.SpaceType.Space:
                    pre.Add(new string(charSpace, w.SpaceCount));
                break;
                case SpaceToken.SpaceType.Enter:
                    pre.Add(new string(charEnter, w.SpaceCount));
                break;
                default:
                    throw new ApplicationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, ResourceStrings.GetString("InternalError"), 105, "Space type = " + w.Space.ToString()));
            }
        }

        #endregion

        #region string operators

        private void WriteSpaces(RecordManager context, FormulaToken token)
        {
            BinaryWriter bw = context.BinaryWriter;
            // Only lengths are stored, with a type byte independent of the characters. Each length
            // is cast to a byte, so 300 characters are written as 44.
            if (token.PreString.Length > 0)
            {
                SpaceToken.SpaceType type = SpaceToken.SpaceType.Space;
                bw.Write((byte)0x19);
                bw.Write((byte)0x40);
                bw.Write((byte) type);
                bw.Write((byte)token.PreString.Length);
            }

            if (token.PostString.Length > 0)
            {
                bw.Write((byte)0x19);
                bw.Write((byte)0x40);
                bw.Write((byte)0x04);
                bw.Write((byte)token.PostString.Length);
            }
        }

        #endregion
    }
}
