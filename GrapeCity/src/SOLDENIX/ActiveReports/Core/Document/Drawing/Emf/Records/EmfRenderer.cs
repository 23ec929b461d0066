/*
 * Reads an EMF stream record by record and replays each record onto an IGraphicsContext. Render
 * checks the leading signature and then loops: it builds a record object from the current type and
 * size, calls CheckEmptyTextOut, renders the record, calls SetWordpadDocObject, and reads the next
 * type and size. For embedded images only header and GDI comment records get their own classes,
 * and every other type becomes OpaqueRecord. A RenderState2 created per call is shared by the two
 * helpers. It holds the scale of an empty text output and the font records seen after it, which
 * are replayed when a later non-empty text output matches that scale.
 */
using GrapeCity.Documents.Metafile.Emf;
using System.IO;
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
    internal sealed class EmfRenderer
    {
        public static void Render(BinaryReader reader, IGraphicsContext renderDevice, TextWriter tracer, bool isEmbeddedImage)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            if (renderDevice == null)
            {
                throw new ArgumentNullException("renderDevice");
            }

            int recordSize;
            EmfRecordType recordType;
            // The first four bytes double as the type of the first record: when they equal KEY1,
            // the next Int32 is read as its size and the loop starts on a header record. The three
            // placeable keys throw with a WMF message, and any other value throws with an EMF+
            // message.
            const UInt32 KEY1 = unchecked((UInt32)0x1);
            uint signature = reader.ReadUInt32();
            if (signature == KEY1)
            {
                recordType = GrapeCity.Documents.Metafile.Emf.EmfRecordType.EmfHeader;
                recordSize = reader.ReadInt32();
            }
            else if (signature == PlaceableWmfHeader.Key1 || signature == PlaceableWmfHeader.Key2 || signature == PlaceableWmfHeader.Key3)
            {
                throw new NotImplementedException("Not implemented file format: WMF");
            }
            else
            {
                throw new NotImplementedException("Not implemented file format: EMF+");
            }

            // Each record constructor is called with the reader just past that record's type and
            // size. The loop reads the next type straight after Render, so each constructor must
            // leave the reader at its record's end.
            EmfRecord record;
            // A fresh state per call keeps queued fonts and stored scales from carrying over
            // between metafiles.
            var renderItem = new RenderState2();
            bool proceed = true;
            while (proceed)
            {
                // Embedded images are not drawn record by record. Only the header and GDI comments
                // are parsed, and the frame and size of the device are left untouched.
                if (isEmbeddedImage)
                {
                    switch (recordType)
                    {
                        case EmfRecordType.EmfHeader:
                            record = new EmfHeaderRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.GDIComment:
                            record = new GdiCommentRecord(reader, recordType, recordSize);
                            break;
                        default:
                            record = new OpaqueRecord(reader, recordType, recordSize);
                            break;
                    }
                }
                else
                {
                    switch (recordType)
                    {
                        case EmfRecordType.EmfHeader:
                            EmfHeaderRecord header;
                            record = header = new EmfHeaderRecord(reader, recordType, recordSize);
                            // Frame extent times the device ratio over 100, e.g. Left 0, Right
                            // 2100, CalcDeviceDpmX 3.78 gives 2100 * 3.78 / 100 = 79.38. The
                            // height uses Abs, so Top 500 and Bottom 100 still give a positive 400
                            // before scaling.
                            float frameWidth = (header.Frame.Right - header.Frame.Left) * (float)header.CalcDeviceDpmX() / 100f;
                            float frameHeight = System.Math.Abs(header.Frame.Bottom - header.Frame.Top) * (float)header.CalcDeviceDpmY() / 100f;
                            renderDevice.Frame = new System.Drawing.SizeF(frameWidth, frameHeight);
                            renderDevice.Size = header.SizeDevice;
                            // A measuring device only needs Frame and Size. Clearing proceed ends
                            // the loop after this header is rendered and the next type and size
                            // are read.
                            proceed = !renderDevice.IsMeasuringDevice;
                            break;
                        case EmfRecordType.CreatePen:
                            record = new CreatePenRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.ExtCreatePen:
                            record = new ExtCreatePenRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.CreateBrushIndirect:
                            record = new CreateBrushIndirectRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.CreateDIBPatternBrushPT:
                            record = new CreateDibPatternBrushRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.SelectObject:
                            record = new SelectObjectRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.DeleteObject:
                            record = new DeleteObjectRecord(reader, recordType, recordSize);
                            break;
                        // Both types share one class, and the recordType passed in tells them
                        // apart; the same holds for the other shared cases below.
                        case EmfRecordType.MoveToEx:
                        case EmfRecordType.LineTo:
                            record = new PointRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.PolyBezier:
                        case EmfRecordType.Polygon:
                        case EmfRecordType.PolyLine:
                        case EmfRecordType.PolyBezierTo:
                        case EmfRecordType.PolyLineTo:
                        case EmfRecordType.PolyBezier16:
                        case EmfRecordType.Polygon16:
                        case EmfRecordType.PolyLine16:
                        case EmfRecordType.PolyBezierTo16:
                        case EmfRecordType.PolyLineTo16:
                            record = new PolyPointRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.PolyPolyGon16:
                            record = new PolyPolygon16Record(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.Ellipse:
                        case EmfRecordType.Rectangle:
                            record = new RectangleRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.RoundRect:
                            record = new RoundRectRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.CloseFigure:
                            record = new CloseFigureRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.SetMapMode:
                            record = new SetMapModeRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.SetWorldTransform:
                            record = new WorldTransformRecord2(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.ModifyWorldTransform:
                            record = new WorldTransformRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.BeginPath:
                            record = new BeginPathRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.EndPath:
                            record = new EndPathRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.FillPath:
                        case EmfRecordType.StrokeAndFillPath:
                        case EmfRecordType.StrokePath:
                            record = new PathPaintRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.BitBlt:
                            record = new BitBltRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.StretchDIBits:
                            record = new StretchDibitsRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.IntersectClipRect:
                            record = new IntersectClipRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.RestoreDC:
                            record = new RestoreDcRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.SaveDC:
                            record = new SaveDcRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.ExtCreateFontIndirectW:
                            record = new ExtCreateFontRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.SetTextColor:
                            record = new TextColorRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.SetTextAlign:
                            record = new TextAlignRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.ExtTextOutA:
                        case EmfRecordType.ExtTextOutW:
                            record = new ExtTextOutRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.SetBKMode:
                            record = new SetBkModeRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.SelectClipPath:
                            record = new SelectClipPathRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.SetViewPortExtEx:
                        case EmfRecordType.SetWindowExtEx:
                            record = new SetExtentRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.SetViewPortOrgEx:
                        case EmfRecordType.SetWindowOrgEx:
                            record = new SetOriginRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.ScaleViewPortExtEx:
                        case EmfRecordType.ScaleWindowExtEx:
                            record = new ScaleExtentRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.SetPolyFillMode:
                            record = new SetPolyFillModeRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.Arc:
                            record = new ArcRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.FillRgn:
                            record = new FillRegionRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.AlphaBlend:
                            record = new AlphaBlendRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.SetBKColor:
                            record = new SetBkColorRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.SetROP2:
                            record = new SetRop2Record(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.ExtSelectClipRgn:
                            record = new SelectClipRegionRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.SetMetaRgn:
                            record = new SetMetaRgnRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.GDIComment:
                            record = new GdiCommentRecord(reader, recordType, recordSize);
                            break;
                        case EmfRecordType.Pie:
                            record = new PieRecord(reader, recordType, recordSize);
                            break;
                        // Any type without its own case here, including EOF, is built as an
                        // OpaqueRecord with its declared size.
                        default:
                            record = new OpaqueRecord(reader, recordType, recordSize);
                            break;
                    }
                }

                // This runs before Render, so when a non-empty text output switches the device
                // into WordPad mode, the queued fonts and font selection are replayed before that
                // text is drawn.
                CheckEmptyTextOut(renderDevice, record, renderItem);

                record.Render(renderDevice);

                // This runs after Render, so font records seen while a scale is pending are drawn
                // now and queued to be drawn again if the mode is switched on later.
                SetWordpadDocObject(renderDevice, record, renderItem);

                // The loop stops on an EOF record or when at most one byte remains, e.g. Length
                // 100 and Position 99. Reading Length needs a seekable stream.
                if (record.RecordType == EmfRecordType.EOF || reader.BaseStream.Position >= reader.BaseStream.Length - 1)
                {
                    break;
                }
                else
                {
                    // The cast is unchecked, so an unknown type value falls through to the default
                    // case.
                    recordType = (EmfRecordType)reader.ReadUInt32();
                    recordSize = reader.ReadInt32();
                }
            }
        }

        /// <summary>
        /// Detects WordPad-style output: an empty ExtTextOut stores its EXScale and EYScale, and a
        /// later non-empty one with equal scales sets IsWordpadDocObject. A later empty one
        /// overwrites the stored pair. Before any empty one, the stored values are null, so the
        /// lifted float comparison is false and nothing switches. Once the flag is set, this method
        /// and SetWordpadDocObject do nothing more.
        /// </summary>
        private static void CheckEmptyTextOut(IGraphicsContext device, EmfRecord record, RenderState2 state)
        {
            if (!device.IsWordpadDocObject && record is ExtTextOutRecord)
            {
                ExtTextOutRecord textOut = record as ExtTextOutRecord;
                if (textOut.TextToRender.Equals(string.Empty))
                {
                    state.EmptyExtTextOutScaleX = textOut.EXScale;
                    state.EmptyExtTextOutScaleY = textOut.EYScale;
                }
                else if (textOut.EXScale == state.EmptyExtTextOutScaleX && textOut.EYScale == state.EmptyExtTextOutScaleY)
                {
                    device.IsWordpadDocObject = true;

                    // The queued fonts are replayed in the order they were read, then the held
                    // selection. The queue, selection and stored scales are then cleared, so a
                    // replay happens at most once.
                    if (state.TempCreateFontIndirectWList.Count > 0)
                    {
                        foreach (var fontRecord in state.TempCreateFontIndirectWList)
                        {
                            fontRecord.Render(device);
                        }
                        state.TempCreateFontIndirectWList.Clear();
                    }

                    if (state.TempSelectObject != null)
                    {
                        state.TempSelectObject.Render(device);
                        state.TempSelectObject = null;
                    }

                    state.EmptyExtTextOutScaleX = null;
                    state.EmptyExtTextOutScaleY = null;
                }
            }
        }

        /// <summary>
        /// Queues records only while a scale is stored and the mode is off. Every
        /// ExtCreateFontRecord is added to the list. A font SelectObject is kept only if at least
        /// one font is already queued, and a later one replaces it, so only the last font selection
        /// is replayed.
        /// </summary>
        private static void SetWordpadDocObject(IGraphicsContext device, EmfRecord record, RenderState2 state)
        {
            if (!device.IsWordpadDocObject && state.EmptyExtTextOutScaleX != null && state.EmptyExtTextOutScaleY != null)
            {
                if (record is ExtCreateFontRecord)
                {
                    state.TempCreateFontIndirectWList.Add(record as ExtCreateFontRecord);
                }

                if (record is SelectObjectRecord)
                {
                    SelectObjectRecord selectObject = record as SelectObjectRecord;
                    if (selectObject.IsFontObject && state.TempCreateFontIndirectWList.Count > 0)
                    {
                        state.TempSelectObject = selectObject;
                    }
                }
            }
        }

        /// <summary>
        /// Mutable state shared by CheckEmptyTextOut and SetWordpadDocObject during one Render
        /// call.
        /// </summary>
        private sealed class RenderState2
        {
            /// <summary>
            /// Readonly reference that is cleared after a replay, not replaced.
            /// </summary>
            public readonly List<ExtCreateFontRecord> TempCreateFontIndirectWList = new List<ExtCreateFontRecord>();
            /// <summary>
            /// Null in both scale fields means no empty text output is pending.
            /// </summary>
            public float? EmptyExtTextOutScaleX;
            public float? EmptyExtTextOutScaleY;
            public SelectObjectRecord TempSelectObject;
        }
    }
}
