/*
 * Turns Windows Forms components into lists of ColorableElement objects. Each element pairs a
 * theme slot (a ControlType and an ElementType) with an ApplyColor delegate that writes one color,
 * either into the component or into a local that a custom paint handler reads. The public entry
 * point picks a builder by runtime type, and container-like components recurse into their
 * children, so one call on a tool strip yields the elements of its items. Building the list also
 * changes the control: flat or borderless styles, owner drawing, renderers and event handlers are
 * set up here. For several controls, the elements are re-tagged with an enabled or disabled
 * ControlType whenever the control's Enabled value changes.
 */
using GrapeCity.Viewer.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Color = System.Drawing.Color;

namespace GrapeCity.ActiveReports.Viewer.Win.Theming
{
    /// <summary>
    /// A static holder with no fields, hidden from editor completion lists; any state lives only in
    /// the closures each builder creates for its own control.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class ControlExtensions
    {
        /// <summary>
        /// Returns an empty sequence for null or disposed components. A component that implements
        /// IColorableControl supplies its own elements through GetElements; any other component
        /// gets a builder chosen by its runtime type. Unlisted Control or ToolStripItem types, and
        /// components that are neither, raise NotImplementedException, so a new control kind needs
        /// a case before it can be themed.
        /// </summary>
        public static IEnumerable<ColorableElement> GetComponentElements<TComponent>(this TComponent source)
            where TComponent : Component
        {
            if (source == null)
            {
                return Enumerable.Empty<ColorableElement>();
            }

            // The interface check runs before the type switch, so a subclass of a listed control
            // that implements IColorableControl supplies its own elements instead of the generic
            // ones.
            if (source is IColorableControl colorableControl)
            {
                return colorableControl.GetElements();
            }

            if (source is Control c)
            {
                // Disposed controls yield nothing, so no styles or handlers are attached to a
                // control that is already torn down.
                if (c.IsDisposed)
                {
                    return Enumerable.Empty<ColorableElement>();
                }

                // Case order matters because some listed types derive from others: ToolStrip,
                // ToolStripContainer and Panel are all ScrollableControl subclasses and must be
                // matched before that case. CheckBox and RadioButton derive from ButtonBase rather
                // than Button, so the Button case does not catch them.
                switch (c)
                {
                    case Button _:
                        return GetButtonElements(c as Button);
                    case CheckBox _:
                        return GetCheckBoxElements(c as CheckBox);
                    case ComboBox _:
                        return GetComboBoxElements(c as ComboBox);
                    case DateTimePicker _:
                        return GetDateTimePickerElements(c as DateTimePicker);
                    case GroupBox _:
                        return GetGroupBoxElements(c as GroupBox);
                    case Label _:
                        return GetLabelElements(c as Label);
                    case RadioButton _:
                        return GetRadioButtonElements(c as RadioButton);
                    case TextBox _:
                        return GetTextBoxElements(c as TextBox);
                    case ToolStrip _:
                        return GetToolStripElements(c as ToolStrip);
                    case ToolStripContainer _:
                        return GetToolStripContainerElements(c as ToolStripContainer);
                    case Splitter _:
                        return GetSplitterElements(c as Splitter);
                    case ListBox _:
                        return GetListBoxElements(c as ListBox);
                    case TreeView _:
                        return GetTreeViewElements(c as TreeView);
                    case Panel _:
                        return GetPanelElements(c as Panel);
                    // Catches any remaining ScrollableControl, for example a Form or UserControl,
                    // and themes it like a panel with background and text only.
                    case ScrollableControl _:
                        return GetPanelElements(c as ScrollableControl);
                    default:
                        throw new NotImplementedException();
                }
            }

            if (source is ToolStripItem ts)
            {
                if (ts.IsDisposed)
                {
                    return Enumerable.Empty<ColorableElement>();
                }

                // ToolStripComboBox and ToolStripTextBox both derive from ToolStripControlHost, so
                // their cases must precede the general host case, which would otherwise hand them
                // on to the wrapped control. Buttons, menu items and separators contribute no
                // elements here.
                switch (ts)
                {
                    case ToolStripButton _:
                        return Enumerable.Empty<ColorableElement>();
                    case ToolStripComboBox _:
                        return GetToolStripComboBoxElements(ts as ToolStripComboBox);
                    case ToolStripDropDownButton _:
                        return GetToolStripDropDownButtonElements(ts as ToolStripDropDownButton);
                    case ToolStripMenuItem _:
                        return Enumerable.Empty<ColorableElement>();
                    case ToolStripSeparator _:
                        return Enumerable.Empty<ColorableElement>();
                    case ToolStripTextBox _:
                        return GetToolStripTextBoxElements(ts as ToolStripTextBox);
                    case ToolStripControlHost tsc:
                        return GetToolStripControlHostElements(tsc);
                    default:
                        throw new NotImplementedException();
                }
            }
            // Reached by components that are neither a Control nor a ToolStripItem, such as a
            // plain Component.
            throw new NotImplementedException();
        }

        private static IEnumerable<ColorableElement> GetButtonElements(Button button)
        {
            // FlatAppearance.BorderColor only takes effect with the Flat style, so the style is
            // switched before the border element is offered.
            button.FlatStyle = FlatStyle.Flat;
            // Maps the Enabled flag to a theme slot. It sets the initial ControlType of each
            // element and is reused by SubscribeEnabledChanged, so disabling the button retags all
            // three elements as ButtonDisabled.
            Func<bool, ControlType> getControlType = enabled => enabled ? ControlType.Button : ControlType.ButtonDisabled;
            var elements = new[]
            {
                new ColorableElement
                {
                    ControlType = getControlType(button.Enabled),
                    ElementType = ElementType.Background,
                    ApplyColor = color => button.BackColor = color
                },
                new ColorableElement
                {
                    ControlType = getControlType(button.Enabled),
                    ElementType = ElementType.Text,
                    ApplyColor = color => button.ForeColor = color
                },
                new ColorableElement
                {
                    ControlType = getControlType(button.Enabled),
                    ElementType = ElementType.Border,
                    ApplyColor = color => button.FlatAppearance.BorderColor = color
                }
            };

            // The handler captures the same array that is returned, so retagging changes the very
            // objects the caller holds.
            SubscribeEnabledChanged(button, elements, getControlType);
            return elements;
        }

        private static IEnumerable<ColorableElement> GetTextBoxElements(TextBox textbox)
        {
            // The stock border is removed; only a ColorableTextBox gets a single border back,
            // painted in a themed color.
            textbox.BorderStyle = BorderStyle.None;
            Func<bool, ControlType> getControlType = enabled => enabled ? ControlType.TextBox : ControlType.TextBoxDisabled;
            var elements = new List<ColorableElement>()
            {
                new ColorableElement
                {
                    ControlType = getControlType(textbox.Enabled),
                    ElementType = ElementType.Background,
                    ApplyColor = color => textbox.BackColor = color
                },
                new ColorableElement
                {
                    ControlType = getControlType(textbox.Enabled),
                    ElementType = ElementType.Text,
                    ApplyColor = color => textbox.ForeColor = color
                },
            };
            // Only this subclass has a BorderColor, so a plain TextBox yields two elements and a
            // ColorableTextBox three.
            if (textbox is ColorableTextBox c)
            {
                // Restores the single border that was cleared above and turns on UseCustomRenderer
                // together with it.
                c.BorderStyle = BorderStyle.FixedSingle;
                c.UseCustomRenderer = true;
                // The border element goes into the same list that SubscribeEnabledChanged
                // receives, so it is retagged along with background and text.
                elements.Add(new ColorableElement
                {
                    ControlType = getControlType(textbox.Enabled),
                    ElementType = ElementType.Border,
                    ApplyColor = (color) => c.BorderColor = color,
                });
            }

            SubscribeEnabledChanged(textbox, elements, getControlType);
            return elements;
        }

        /// <summary>
        /// A check box themes only its text; its style and background are left unchanged.
        /// </summary>
        private static IEnumerable<ColorableElement> GetCheckBoxElements(CheckBox checkbox)
        {
            Func<bool, ControlType> getControlType = enabled => enabled ? ControlType.CheckBox : ControlType.CheckBoxDisabled;
            var elements = new[]
            {
                new ColorableElement
                {
                    ControlType = getControlType(checkbox.Enabled),
                    ElementType = ElementType.Text,
                    ApplyColor = color => checkbox.ForeColor = color
                },
            };

            SubscribeEnabledChanged(checkbox, elements, getControlType);
            return elements;
        }

        /// <summary>
        /// Splitters take the PanelSeparator background and are not tracked for Enabled changes.
        /// </summary>
        private static IEnumerable<ColorableElement> GetSplitterElements(Splitter splitter)
        {
            return new[]
            {
                new ColorableElement
                {
                    ControlType = ControlType.PanelSeparator,
                    ElementType = ElementType.Background,
                    ApplyColor = color => splitter.BackColor = color
                },
            };
        }

        /// <summary>
        /// The list box becomes owner-drawn so that item colors can differ from control colors. The
        /// six locals below are captured both by the DrawItem handler and by the ApplyColor
        /// delegates. Applying a theme color only updates a local, and the new value shows the next
        /// time an item is drawn.
        /// </summary>
        private static IEnumerable<ColorableElement> GetListBoxElements(ListBox listBox)
        {
            Color itemBackColor = listBox.BackColor;
            Color itemForeColor = listBox.ForeColor;
            // The item border starts equal to the back color, so the border drawn around each item
            // blends in until a theme sets its own border color.
            Color itemBorderColor = listBox.BackColor;
            // Selected items start with the normal item colors, so before theming the only visible
            // selection cue is the focus rectangle.
            Color checkedItemBackColor = itemBackColor;
            Color checkedItemForeColor = itemForeColor;
            Color checkedItemBorderColor = itemBorderColor;
            listBox.BorderStyle = BorderStyle.None;
            // OwnerDrawFixed makes the list raise DrawItem for each item at a uniform height, so
            // the handler below does all item painting.
            listBox.DrawMode = DrawMode.OwnerDrawFixed;
            listBox.DrawItem += (sender, e) =>
            {
                // DrawItem can be raised with an index of -1, for example when an empty list gets
                // focus, and there is no item text to read then.
                if (e.Index < 0) return;

                Brush background;
                Brush foreground;
                Color borderColor;

                // The Selected state picks the ListBoxItemChecked colors; every other state uses
                // the ListBoxItem colors.
                if (e.State.HasFlag(DrawItemState.Selected))
                {
                    background = new SolidBrush(checkedItemBackColor);
                    foreground = new SolidBrush(checkedItemForeColor);
                    borderColor = checkedItemBorderColor;
                }
                else
                {
                    background = new SolidBrush(itemBackColor);
                    foreground = new SolidBrush(itemForeColor);
                    borderColor = itemBorderColor;
                }

                e.Graphics.FillRectangle(background, e.Bounds);
                // The text is centered vertically inside the item bounds and kept on one line
                // rather than wrapped.
                e.Graphics.DrawString(listBox.Items[e.Index].ToString(), listBox.Font, foreground, e.Bounds, new StringFormat()
                {
                    LineAlignment = StringAlignment.Center,
                    FormatFlags = StringFormatFlags.NoWrap,
                });
                // The border is drawn after the fill and text, so it sits on top along the item
                // edges.
                ControlPaint.DrawBorder(e.Graphics, e.Bounds, borderColor, ButtonBorderStyle.Solid);

                // The brushes are created anew on every draw call and released here once the item
                // is painted.
                background.Dispose();
                foreground.Dispose();
                e.DrawFocusRectangle();
            };

            // The first two elements set control properties; the item and selected-item slots
            // write into the captured locals that the DrawItem handler reads.
            return new[]
            {
                new ColorableElement
                {
                    ControlType = ControlType.ListBox,
                    ElementType = ElementType.Background,
                    ApplyColor = color => listBox.BackColor = color
                },
                new ColorableElement
                {
                    ControlType = ControlType.ListBox,
                    ElementType = ElementType.Text,
                    ApplyColor = color => listBox.ForeColor = color
                },
                new ColorableElement
                {
                    ControlType = ControlType.ListBoxItem,
                    ElementType = ElementType.Background,
                    ApplyColor = color => itemBackColor = color
                },
                new ColorableElement
                {
                    ControlType = ControlType.ListBoxItem,
                    ElementType = ElementType.Text,
                    ApplyColor = color => itemForeColor = color
                },
                new ColorableElement
                {
                    ControlType = ControlType.ListBoxItem,
                    ElementType = ElementType.Border,
                    ApplyColor = color => itemBorderColor = color
                },
                new ColorableElement
                {
                    ControlType = ControlType.ListBoxItemChecked,
                    ElementType = ElementType.Background,
                    ApplyColor = color => checkedItemBackColor = color
                },
                new ColorableElement
                {
                    ControlType = ControlType.ListBoxItemChecked,
                    ElementType = ElementType.Text,
                    ApplyColor = color => checkedItemForeColor = color
                },
                new ColorableElement
                {
                    ControlType = ControlType.ListBoxItemChecked,
                    ElementType = ElementType.Border,
                    ApplyColor = color => checkedItemBorderColor = color
                },
            };
        }

        private static IEnumerable<ColorableElement> GetTreeViewElements(TreeView treeView)
        {
            // Only the border is removed; the tree view gets background and text elements with no
            // Enabled tracking.
            treeView.BorderStyle = BorderStyle.None;

            return new[]
            {
                new ColorableElement
                {
                    ControlType = ControlType.TreeView,
                    ElementType = ElementType.Background,
                    ApplyColor = color => treeView.BackColor = color
                },
                new ColorableElement
                {
                    ControlType = ControlType.TreeView,
                    ElementType = ElementType.Text,
                    ApplyColor = color => treeView.ForeColor = color
                },
            };
        }

        /// <summary>
        /// Serves both the Panel and the ScrollableControl cases. Every caller in this class passes
        /// one of those types, so the exception below is reached only through a new caller passing
        /// something else.
        /// </summary>
        private static IEnumerable<ColorableElement> GetPanelElements(Control control)
        {
            if (control is Panel || control is ScrollableControl)
            {
                return new[]
                {
                    new ColorableElement
                    {
                        ControlType = ControlType.Panel,
                        ElementType = ElementType.Background,
                        ApplyColor = color => control.BackColor = color
                    },
                    new ColorableElement
                    {
                        ControlType = ControlType.Panel,
                        ElementType = ElementType.Text,
                        ApplyColor = color => control.ForeColor = color
                    },
                };
            }
            throw new ArgumentOutOfRangeException();
        }

        private static IEnumerable<ColorableElement> GetGroupBoxElements(GroupBox groupBox)
        {
            // Captured by both the Paint handler and the Border element; it starts as the system
            // active-border color until a theme sets it.
            Color borderColor = SystemColors.ActiveBorder;
            // Each repaint clears the surface within its clip region in the current back color, so
            // anything painted earlier in the pass is covered. The caption and border drawn here
            // then take its place; child controls are separate windows and are not cleared.
            groupBox.Paint += (sender, args) => {
                var gb = (GroupBox)sender;
                args.Graphics.Clear(groupBox.BackColor);
                // Text and colors are read at paint time, so later ApplyColor calls show on the
                // next repaint. The caption sits at the client origin.
                args.Graphics.DrawString(gb.Text, gb.Font, new SolidBrush(groupBox.ForeColor), 0, 0);
                // The border follows the client rectangle, so it always frames the whole group
                // box, even on a partial repaint.
                ControlPaint.DrawBorder(args.Graphics, gb.ClientRectangle, borderColor, ButtonBorderStyle.Solid);
            };

            return new[]
            {
                new ColorableElement
                {
                    ControlType = ControlType.GroupBox,
                    ElementType = ElementType.Background,
                    ApplyColor = color => groupBox.BackColor = color
                },
                new ColorableElement
                {
                    ControlType = ControlType.GroupBox,
                    ElementType = ElementType.Text,
                    ApplyColor = color => groupBox.ForeColor = color
                },
                new ColorableElement
                {
                    ControlType = ControlType.GroupBox,
                    ElementType = ElementType.Border,
                    ApplyColor = color => borderColor = color
                },
            };
        }

        private static IEnumerable<ColorableElement> GetToolStripElements(ToolStrip toolStrip)
        {
            // Every tool strip shares the single ColorableToolStrip.Instance renderer; the strip
            // itself contributes no element of its own.
            toolStrip.Renderer = ColorableToolStrip.Instance;
            // SelectMany is deferred, so the item builders run only when the caller enumerates the
            // result, and again on each enumeration. Items outside the item switch throw, for
            // example a ToolStripLabel.
            return toolStrip.Items.OfType<ToolStripItem>().SelectMany(GetComponentElements);
        }

        /// <summary>
        /// Assigns the shared renderer to the four edge panels, the content panel, each row of the
        /// top panel and every ToolStrip directly inside the top panel. It returns one background
        /// element that spreads a single color across all of these.
        /// </summary>
        private static IEnumerable<ColorableElement> GetToolStripContainerElements(ToolStripContainer tsContainer)
        {
            tsContainer.TopToolStripPanel.Renderer = ColorableToolStrip.Instance;
            tsContainer.LeftToolStripPanel.Renderer = ColorableToolStrip.Instance;
            tsContainer.RightToolStripPanel.Renderer = ColorableToolStrip.Instance;
            tsContainer.BottomToolStripPanel.Renderer = ColorableToolStrip.Instance;
            tsContainer.ContentPanel.Renderer = ColorableToolStrip.Instance;
            tsContainer.TopToolStripPanel.Rows.ForEach((r) => r.ToolStripPanel.Renderer = ColorableToolStrip.Instance);
            foreach (var c in tsContainer.TopToolStripPanel.Controls)
            {
                if (c is ToolStrip toolStrip)
                {
                    toolStrip.Renderer = ColorableToolStrip.Instance;
                }
            }

            return new[]
            {
                new ColorableElement
                {
                    ControlType = ControlType.ToolStripPanel,
                    ElementType = ElementType.Background,
                    ApplyColor = (color) =>
                    {
                        tsContainer.TopToolStripPanel.BackColor = color;
                        tsContainer.LeftToolStripPanel.BackColor = color;
                        tsContainer.RightToolStripPanel.BackColor = color;
                        tsContainer.BottomToolStripPanel.BackColor = color;
                        tsContainer.ContentPanel.BackColor = color;
                        tsContainer.BackColor = color;
                        // Only tool strips in the top panel and SplitContainers directly in the
                        // content panel are recolored; strips in the side and bottom panels keep
                        // their own back color.
                        foreach (var c in tsContainer.TopToolStripPanel.Controls)
                        {
                            if (c is ToolStrip toolStrip)
                            {
                                toolStrip.BackColor = color;
                            }
                        }
                        foreach (var c in tsContainer.ContentPanel.Controls)
                        {
                            if (c is SplitContainer sc)
                            {
                                sc.BackColor = color;
                            }
                        }
                    }
                }
            };
        }

        private static IEnumerable<ColorableElement> GetLabelElements(Label label)
        {
            // Every Label is tagged ActiveCaption, so all labels take caption colors wherever they
            // sit.
            return new[]
            {
                new ColorableElement
                {
                    ControlType = ControlType.ActiveCaption,
                    ElementType = ElementType.Background,
                    ApplyColor = color => label.BackColor = color
                },
                new ColorableElement
                {
                    ControlType = ControlType.ActiveCaption,
                    ElementType = ElementType.Text,
                    ApplyColor = color => label.ForeColor = color
                },
            };
        }

        /// <summary>
        /// A plain ComboBox gets background and text elements that track Enabled. A
        /// ColorableComboBox adds a border element that tracks Enabled, plus item and hover-item
        /// slots. A ColorableToolStripComboBox also adds border and arrow slots for the hover,
        /// checked and disabled states.
        /// </summary>
        private static IEnumerable<ColorableElement> GetComboBoxElements(ComboBox comboBox)
        {
            Func<bool, ControlType> getControlType = enabled => enabled ? ControlType.ComboBox : ControlType.ComboBoxDisabled;
            var elements = new List<ColorableElement>()
            {
                new ColorableElement
                {
                    ControlType = getControlType(comboBox.Enabled),
                    ElementType = ElementType.Background,
                    ApplyColor = color => comboBox.BackColor = color
                },
                new ColorableElement
                {
                    ControlType = getControlType(comboBox.Enabled),
                    ElementType = ElementType.Text,
                    ApplyColor = color => comboBox.ForeColor = color
                },
            };
            // Stays null for a plain ComboBox, which then returns only the base elements.
            List<ColorableElement> itemElements = null;

            if (comboBox is ColorableComboBox c)
            {
                elements.Add(new ColorableElement
                {
                    ControlType = getControlType(comboBox.Enabled),
                    ElementType = ElementType.Border,
                    ApplyColor = (color) => c.BorderColor = color,
                });
                // Item slots are kept out of the list given to SubscribeEnabledChanged, so their
                // ControlType stays fixed whatever the Enabled value.
                itemElements = new List<ColorableElement>()
                {
                    new ColorableElement
                    {
                        ControlType = ControlType.ComboBoxItem,
                        ElementType = ElementType.Background,
                        ApplyColor = color => c.ItemBackColor = color
                    },
                    new ColorableElement
                    {
                        ControlType = ControlType.ComboBoxItem,
                        ElementType = ElementType.Text,
                        ApplyColor = color => c.ItemForeColor = color
                    },
                    new ColorableElement
                    {
                        ControlType = ControlType.ComboBoxItem,
                        ElementType = ElementType.Border,
                        ApplyColor = color => c.ItemBorderColor = color
                    },
                    new ColorableElement
                    {
                        ControlType = ControlType.ComboBoxItemHover,
                        ElementType = ElementType.Background,
                        ApplyColor = color => c.HoverItemBackColor = color
                    },
                    new ColorableElement
                    {
                        ControlType = ControlType.ComboBoxItemHover,
                        ElementType = ElementType.Text,
                        ApplyColor = color => c.HoverItemForeColor = color
                    },
                    new ColorableElement
                    {
                        ControlType = ControlType.ComboBoxItemHover,
                        ElementType = ElementType.Border,
                        ApplyColor = color => c.HoverItemBorderColor = color
                    },
                };
                // Adds slots for the toolstrip variant: borders for the disabled, hover and
                // checked states, and arrow background and glyph colors for the normal, hover,
                // checked, disabled and hover-disabled states.
                if (c is ColorableToolStripComboBox cs)
                {
                    itemElements.AddRange(new[]
                    {
                        new ColorableElement
                        {
                            ControlType = ControlType.ToolStripComboBoxDisabled,
                            ElementType = ElementType.Border,
                            ApplyColor = color => cs.DisabledBorderColor = color
                        },
                        new ColorableElement
                        {
                            ControlType = ControlType.ToolStripComboBoxHover,
                            ElementType = ElementType.Border,
                            ApplyColor = color => cs.HoverBorderColor = color
                        },
                        new ColorableElement
                        {
                            ControlType = ControlType.ToolStripComboBoxChecked,
                            ElementType = ElementType.Border,
                            ApplyColor = color => cs.CheckedBorderColor = color
                        },
                        new ColorableElement
                        {
                            ControlType = ControlType.ToolStripComboBoxArrow,
                            ElementType = ElementType.Background,
                            ApplyColor = color => cs.ArrowBackColor = color
                        },
                        new ColorableElement
                        {
                            ControlType = ControlType.ToolStripComboBoxArrow,
                            ElementType = ElementType.Text,
                            ApplyColor = color => cs.GlyphColor = color
                        },
                        new ColorableElement
                        {
                            ControlType = ControlType.ToolStripComboBoxArrowHover,
                            ElementType = ElementType.Background,
                            ApplyColor = color => cs.HoverArrowBackColor = color
                        },
                        new ColorableElement
                        {
                            ControlType = ControlType.ToolStripComboBoxArrowHover,
                            ElementType = ElementType.Text,
                            ApplyColor = color => cs.HoverGlyphColor = color
                        },
                        new ColorableElement
                        {
                            ControlType = ControlType.ToolStripComboBoxArrowChecked,
                            ElementType = ElementType.Background,
                            ApplyColor = color => cs.CheckedArrowBackColor = color
                        },
                        new ColorableElement
                        {
                            ControlType = ControlType.ToolStripComboBoxArrowChecked,
                            ElementType = ElementType.Text,
                            ApplyColor = color => cs.CheckedGlyphColor = color
                        },
                        new ColorableElement
                        {
                            ControlType = ControlType.ToolStripComboBoxArrowDisabled,
                            ElementType = ElementType.Background,
                            ApplyColor = color => cs.ArrowBackDisabledColor = color
                        },
                        new ColorableElement
                        {
                            ControlType = ControlType.ToolStripComboBoxArrowDisabled,
                            ElementType = ElementType.Text,
                            ApplyColor = color => cs.GlyphDisabledColor = color
                        },
                        new ColorableElement
                        {
                            ControlType = ControlType.ToolStripComboBoxArrowHoverDisabled,
                            ElementType = ElementType.Background,
                            ApplyColor = color => cs.HoverArrowBackDisabledColor = color
                        },
                        new ColorableElement
                        {
                            ControlType = ControlType.ToolStripComboBoxArrowHoverDisabled,
                            ElementType = ElementType.Text,
                            ApplyColor = color => cs.HoverGlyphDisabledColor = color
                        },
                    });
                }
            }

            // Only the base list is tracked, so disabling the combo box retags background, text
            // and border as ComboBoxDisabled while the item slots keep their types.
            SubscribeEnabledChanged(comboBox, elements, getControlType);
            // The item list is copied into an array and appended after the base elements; a plain
            // ComboBox returns the base list itself.
            return itemElements == null
                ? elements
                : elements.Concat(itemElements.ToArray());
        }

        private static IEnumerable<ColorableElement> GetRadioButtonElements(RadioButton radioButton)
        {
            // Like the check box, a radio button themes only its text, retagged as
            // RadioButtonDisabled when disabled.
            Func<bool, ControlType> getControlType = enabled => enabled ? ControlType.RadioButton : ControlType.RadioButtonDisabled;
            var elements = new List<ColorableElement>()
            {
                new ColorableElement
                {
                    ControlType = getControlType(radioButton.Enabled),
                    ElementType = ElementType.Text,
                    ApplyColor = color => radioButton.ForeColor = color
                },
            };

            SubscribeEnabledChanged(radioButton, elements, getControlType);
            return elements;
        }

        private static IEnumerable<ColorableElement> GetDateTimePickerElements(DateTimePicker dateTimePicker)
        {
            // Each chained assignment writes one color to both the control and its drop-down
            // calendar; for example, a background color sets BackColor and CalendarMonthBackground
            // together. No Enabled tracking is attached, so the slots stay the same when the
            // control is disabled.
            var elements = new List<ColorableElement>()
            {
                new ColorableElement
                {
                    ControlType = ControlType.DateTimePicker,
                    ElementType = ElementType.Background,
                    ApplyColor = color => dateTimePicker.BackColor = dateTimePicker.CalendarMonthBackground = color
                },
                new ColorableElement
                {
                    ControlType = ControlType.DateTimePicker,
                    ElementType = ElementType.Text,
                    ApplyColor = color => dateTimePicker.ForeColor = dateTimePicker.CalendarForeColor = color
                },
                new ColorableElement
                {
                    ControlType = ControlType.DateTimePickerCalendarTitle,
                    ElementType = ElementType.Background,
                    ApplyColor = color => dateTimePicker.CalendarTitleBackColor = color
                },
                new ColorableElement
                {
                    ControlType = ControlType.DateTimePickerCalendarTitle,
                    ElementType = ElementType.Text,
                    ApplyColor = color => dateTimePicker.CalendarTitleForeColor = color
                },
            };

            // Only ColorableDatePicker has a BorderColor, so a plain DateTimePicker yields four
            // elements and this subclass five.
            if(dateTimePicker is ColorableDatePicker c)
            {
                elements.Add(new ColorableElement
                {
                    ControlType = ControlType.DateTimePicker,
                    ElementType = ElementType.Border,
                    ApplyColor = (color) => c.BorderColor = color,
                });
            }

            return elements;
        }

        private static IEnumerable<ColorableElement> GetToolStripComboBoxElements(ToolStripComboBox toolStripComboBox)
        {
            // Colors go to the host item and are tagged with the ToolStripDropDown slot, not with
            // any of the combo box slots above.
            return new[]
            {
                new ColorableElement
                {
                    ControlType = ControlType.ToolStripDropDown,
                    ElementType = ElementType.Background,
                    ApplyColor = color => toolStripComboBox.BackColor = color
                },
                new ColorableElement
                {
                    ControlType = ControlType.ToolStripDropDown,
                    ElementType = ElementType.Text,
                    ApplyColor = color => toolStripComboBox.ForeColor = color
                },
            };
        }

        private static IEnumerable<ColorableElement> GetToolStripDropDownButtonElements(ToolStripDropDownButton toolStripDropDownButton)
        {
            // The drop-down button has no elements of its own; it yields the elements of its
            // drop-down items, deferred in the same way as for tool strips. Menu items and
            // separators among them add nothing.
            return toolStripDropDownButton.DropDownItems
                .OfType<ToolStripItem>()
                .SelectMany(GetComponentElements);
        }

        private static IEnumerable<ColorableElement> GetToolStripTextBoxElements(ToolStripTextBox toolStripTextBox)
        {
            return new[]
            {
                new ColorableElement
                {
                    // The back color is forced to full opacity while its RGB values are kept, for
                    // example ARGB (128, 40, 40, 40) becomes (255, 40, 40, 40), because
                    // text-box-based controls reject a transparent back color.
                    ControlType = ControlType.ToolStripTextBox,
                    ElementType = ElementType.Background,
                    ApplyColor = color => toolStripTextBox.BackColor = Color.FromArgb(255, color)
                },
                new ColorableElement
                {
                    ControlType = ControlType.ToolStripTextBox,
                    ElementType = ElementType.Text,
                    ApplyColor = color => toolStripTextBox.ForeColor = color
                },
            };
        }

        private static IEnumerable<ColorableElement> GetToolStripControlHostElements(ToolStripControlHost toolStripControlHost)
        {
            // A hosted control is themed through its wrapped Control, which goes back through the
            // control switch; a wrapped type not listed there throws.
            return GetComponentElements(toolStripControlHost.Control);
        }

        /// <summary>
        /// Attaches an EnabledChanged handler over the same element objects the builder returns. On
        /// each change, it resets every element's ControlType from the control's new Enabled value,
        /// then calls ReApplyColor with that element when one is set. For example, when a
        /// ColorableTextBox is disabled, its background, text and border elements all become
        /// TextBoxDisabled.
        /// </summary>
        private static void SubscribeEnabledChanged(
            Control control, IEnumerable<ColorableElement> elements, Func<bool, ControlType> getControlType)
        {
            control.EnabledChanged += (sender, args) =>
            {
                elements.ForEach((element) =>
                {
                    // Enabled is read when the event fires, not captured beforehand, so the tag
                    // always matches the control's current state.
                    element.ControlType = getControlType(control.Enabled);
                    // The ControlType is updated before the callback runs, so ReApplyColor sees
                    // the new slot.
                    element.ReApplyColor?.Invoke(element);
                });
            };
        }
    }
}
