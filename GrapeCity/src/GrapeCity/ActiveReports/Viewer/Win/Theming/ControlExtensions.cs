/*
 * Turns WinForms components into ColorableElement entries. Each entry pairs a control type and an
 * element type (background, text or border) with a delegate that writes one color into the
 * component. GetComponentElements is the single entry point: it prefers a component's own
 * IColorableControl elements, otherwise it dispatches on the concrete control or tool strip item
 * type to a private builder, recursing through strip items, drop-down items and hosted controls.
 * Builders also prepare the control as a side effect, such as flat or borderless styles, owner
 * drawing, paint handlers or the shared ColorableToolStrip renderer. For enabled-dependent looks,
 * an EnabledChanged handler later swaps each element's control type and re-applies its color.
 */
using GrapeCity.Viewer.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Theming
{
    public static class ControlExtensions
    {
        /// <summary>
        /// Works for any Component, including a null reference. Builders read Enabled once for the
        /// initial control type. The tool strip branches return lazy sequences, so their item
        /// elements are built, and their side effects run, each time the result is enumerated. An
        /// unsupported control, item or other component throws NotImplementedException, either
        /// directly or during that enumeration.
        /// </summary>
        public static IEnumerable<ColorableElement> GetComponentElements<TComponent>(this TComponent source)
            where TComponent : Component
        {
            // A null source fails the pattern test, so null yields an empty sequence instead of an
            // exception.
            if (!(source is Component))
            {
                return Enumerable.Empty<ColorableElement>();
            }

            // Checked before the Control branch so a component that supplies its own elements
            // wins, even if it also derives from a handled type such as TextBox.
            if (source is IColorableControl c)
            {
                return c.GetElements();
            }

            if (source is Control control)
            {
                // Disposed controls get no elements, so no handlers or color setters are attached
                // to them.
                if (control.IsDisposed)
                {
                    return Enumerable.Empty<ColorableElement>();
                }

                // Case order matters. ToolStrip, ToolStripContainer and Panel all derive from
                // ScrollableControl, so the ScrollableControl case must stay after them as the
                // fallback for containers such as forms or user controls.
                switch (control)
                {
                    case Button b:
                        return GetButtonElements(b);
                    case CheckBox cb:
                        return GetCheckBoxElements(cb);
                    case ComboBox cb:
                        return GetComboBoxElements(cb);
                    case DateTimePicker dtp:
                        return GetDateTimePickerElements(dtp);
                    case GroupBox gb:
                        return GetGroupBoxElements(gb);
                    case Label l:
                        return GetLabelElements(l);
                    case RadioButton rb:
                        return GetRadioButtonElements(rb);
                    case TextBox tb:
                        return GetTextBoxElements(tb);
                    case ToolStrip ts:
                        return GetToolStripElements(ts);
                    case ToolStripContainer tsc:
                        return GetToolStripContainerElements(tsc);
                    case Splitter s:
                        return GetSplitterElements(s);
                    case ListBox lb:
                        return GetListBoxElements(lb);
                    case TreeView tv:
                        return GetTreeViewElements(tv);
                    // Panel subclasses such as FlowLayoutPanel or TableLayoutPanel land here and
                    // share the builder with the ScrollableControl fallback below.
                    case Panel panel:
                        return GetPanelElements(panel);
                    case ScrollableControl pnl:
                        return GetPanelElements(pnl);
                    default:
                        // Only controls present in the default application are implemented.
                        throw new NotImplementedException();
                }
            }

            // Tool strip items are Components but not Controls, so they need this second dispatch.
            if (source is ToolStripItem toolStripItem)
            {
                if (toolStripItem.IsDisposed)
                {
                    return Enumerable.Empty<ColorableElement>();
                }

                // ToolStripComboBox and ToolStripTextBox derive from ToolStripControlHost, so
                // their cases must precede the general host case, which otherwise forwards to the
                // hosted control.
                switch (toolStripItem)
                {
                    // Plain buttons, menu items and separators contribute no elements of their
                    // own.
                    case ToolStripButton _:
                        return Enumerable.Empty<ColorableElement>();
                    case ToolStripComboBox tscb:
                        return GetToolStripComboBoxElements(tscb);
                    case ToolStripDropDownButton tsddb:
                        return GetToolStripDropDownButtonElements(tsddb);
                    case ToolStripMenuItem _:
                        return Enumerable.Empty<ColorableElement>();
                    case ToolStripSeparator _:
                        return Enumerable.Empty<ColorableElement>();
                    case ToolStripTextBox tstb:
                        return GetToolStripTextBoxElements(tstb);
                    case ToolStripControlHost tsch:
                        return GetToolStripControlHostElements(tsch);
                    default:
                        // Only controls present in the default application are implemented.
                        throw new NotImplementedException();
                }
            }

            // Any Component that is neither a Control nor a ToolStripItem reaches this switch and
            // throws.
            switch (source)
            {
                default:
                    // Only controls present in the default application are implemented.
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Flat style is set first because FlatAppearance.BorderColor only takes effect for flat
        /// buttons. All three elements start as Button or ButtonDisabled, depending on Enabled at
        /// call time.
        /// </summary>
        private static IEnumerable<ColorableElement> GetButtonElements(Button button)
        {
            button.FlatStyle = FlatStyle.Flat;

            // Shared by the initial assignment and the EnabledChanged handler so both choose the
            // same pair, e.g. false gives ButtonDisabled.
            Func<bool, ControlType> getControlType = enabled => enabled ? ControlType.Button : ControlType.ButtonDisabled;

            ColorableElement[] elements =
            {
                new ColorableElement()
                {
                    ControlType = getControlType(button.Enabled),
                    ElementType = ElementType.Background,
                    ApplyColor = c => button.BackColor = c
                },
                new ColorableElement()
                {
                    ControlType = getControlType(button.Enabled),
                    ElementType = ElementType.Text,
                    ApplyColor = c => button.ForeColor = c
                },
                new ColorableElement()
                {
                    ControlType = getControlType(button.Enabled),
                    ElementType = ElementType.Border,
                    ApplyColor = c => button.FlatAppearance.BorderColor = c
                },
            };

            // The handler closes over this exact array, so the returned elements are the ones
            // flipped between Button and ButtonDisabled when Enabled changes.
            SubscribeEnabledChanged(button, elements, getControlType);

            return elements;

        }

        /// <summary>
        /// Every text box loses its native border, and only a ColorableTextBox gets one back with a
        /// Border element. A plain TextBox therefore yields two elements and a ColorableTextBox
        /// three.
        /// </summary>
        private static IEnumerable<ColorableElement> GetTextBoxElements(TextBox textbox)
        {
            textbox.BorderStyle = BorderStyle.None;

            Func<bool, ControlType> getControlType = enabled => enabled ? ControlType.TextBox : ControlType.TextBoxDisabled;

            var list = new List<ColorableElement>(new[]
            {
                new ColorableElement()
                {
                    ControlType = getControlType(textbox.Enabled),
                    ElementType = ElementType.Background,
                    ApplyColor = c => textbox.BackColor = c
                },
                new ColorableElement()
                {
                    ControlType = getControlType(textbox.Enabled),
                    ElementType = ElementType.Text,
                    ApplyColor = c => textbox.ForeColor = c
                },
            });
            if (textbox is ColorableTextBox ctextbox)
            {
                // Restores a single border after the None set above, for this subclass only, and
                // turns on its custom renderer before the Border element is added.
                ctextbox.BorderStyle = BorderStyle.FixedSingle;
                ctextbox.UseCustomRenderer = true;
                list.Add(new ColorableElement()
                {
                    ControlType = getControlType(textbox.Enabled),
                    ElementType = ElementType.Border,
                    ApplyColor = c => ctextbox.BorderColor = c
                });

            }
            // The list itself is passed, so the border element added above is also switched
            // between TextBox and TextBoxDisabled.
            SubscribeEnabledChanged(textbox, list, getControlType);

            return list;
        }

        /// <summary>
        /// Only the text color is themable here; no background or border element is produced.
        /// </summary>
        private static IEnumerable<ColorableElement> GetCheckBoxElements(CheckBox checkbox)
        {
            Func<bool, ControlType> getControlType = enabled => enabled ? ControlType.CheckBox : ControlType.CheckBoxDisabled;

            ColorableElement[] elements =
            {
                new ColorableElement()
                {
                    ControlType = getControlType(checkbox.Enabled),
                    ElementType = ElementType.Text,
                    ApplyColor = c => checkbox.ForeColor = c
                },
            };

            SubscribeEnabledChanged(checkbox, elements, getControlType);

            return elements;

        }

        /// <summary>
        /// Splitters have a fixed PanelSeparator type, with no enabled variant and no
        /// EnabledChanged subscription.
        /// </summary>
        private static IEnumerable<ColorableElement> GetSplitterElements(Splitter splitter)
        {
            ColorableElement[] elements =
            {
                new ColorableElement()
                {
                    ControlType = ControlType.PanelSeparator,
                    ElementType = ElementType.Background,
                    ApplyColor = c => splitter.BackColor = c
                },
            };

            return elements;

        }

        /// <summary>
        /// Item colors live in locals captured by both the DrawItem handler and the ApplyColor
        /// setters. Applying a ListBoxItem or ListBoxItemChecked color therefore only changes what
        /// the next redraw paints. Initial values come from the list box at call time. The item
        /// border starts equal to the back color, so it is invisible, and selected items look
        /// identical to unselected ones until checked colors are applied.
        /// </summary>
        private static IEnumerable<ColorableElement> GetListBoxElements(ListBox listBox)
        {
            Color itemBackColor = listBox.BackColor;
            Color itemForeColor = listBox.ForeColor;
            Color itemBorderColor = listBox.BackColor;
            Color checkedItemBackColor = itemBackColor;
            Color checkedItemForeColor = itemForeColor;
            Color checkedItemBorderColor = itemBorderColor;
            // Owner drawing is required for DrawItem to be raised; without it the handler below
            // never runs and the captured item colors have no effect.
            listBox.BorderStyle = BorderStyle.None;
            listBox.DrawMode = DrawMode.OwnerDrawFixed;

            listBox.DrawItem += (sender, pe) =>
            {
                // Index is -1 when there is no item to draw, such as for an empty list, so there
                // is no text to fetch.
                if (pe.Index < 0)
                {
                    return;
                }
                Brush itemBrush, itemFontBrush;
                Color itemBorder;
                // Selection decides which captured color set is used. The locals are read at paint
                // time, so the most recently applied colors win.
                if (pe.State.HasFlag(DrawItemState.Selected))
                {
                    itemBrush = new SolidBrush(checkedItemBackColor);
                    itemFontBrush = new SolidBrush(checkedItemForeColor);
                    itemBorder = checkedItemBorderColor;
                }
                else
                {
                    itemBrush = new SolidBrush(itemBackColor);
                    itemFontBrush = new SolidBrush(itemForeColor);
                    itemBorder = itemBorderColor;
                }

                pe.Graphics.FillRectangle(itemBrush, pe.Bounds);

                pe.Graphics.DrawString(listBox.Items[pe.Index].ToString(), listBox.Font, itemFontBrush,
                    pe.Bounds, new StringFormat {LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap});

                // The border is drawn after the fill and text so it sits on top. With the default
                // border equal to the back color, it blends in.
                ControlPaint.DrawBorder(pe.Graphics, pe.Bounds, itemBorder, ButtonBorderStyle.Solid);

                itemBrush.Dispose();
                itemFontBrush.Dispose();
                // Drawn last so the focus cue is not painted over by the fill or border.
                pe.DrawFocusRectangle();
            };

            // Eight elements: background and text for the list box, then background, text and
            // border for items and for selected items. Only the first two write to the control;
            // the other six write the captured locals.
            ColorableElement[] elements =
            {
                new ColorableElement()
                {
                    ControlType = ControlType.ListBox,
                    ElementType = ElementType.Background,
                    ApplyColor = c => listBox.BackColor = c
                },
                new ColorableElement()
                {
                    ControlType = ControlType.ListBox,
                    ElementType = ElementType.Text,
                    ApplyColor = c => listBox.ForeColor = c
                },
                new ColorableElement()
                {
                    ControlType = ControlType.ListBoxItem,
                    ElementType = ElementType.Background,
                    ApplyColor = c => itemBackColor = c
                },
                new ColorableElement()
                {
                    ControlType = ControlType.ListBoxItem,
                    ElementType = ElementType.Text,
                    ApplyColor = c => itemForeColor = c
                },
                new ColorableElement()
                {
                    ControlType = ControlType.ListBoxItem,
                    ElementType = ElementType.Border,
                    ApplyColor = c => itemBorderColor = c
                },
                new ColorableElement()
                {
                    ControlType = ControlType.ListBoxItemChecked,
                    ElementType = ElementType.Background,
                    ApplyColor = c => checkedItemBackColor = c
                },
                new ColorableElement()
                {
                    ControlType = ControlType.ListBoxItemChecked,
                    ElementType = ElementType.Text,
                    ApplyColor = c => checkedItemForeColor = c
                },
                new ColorableElement()
                {
                    ControlType = ControlType.ListBoxItemChecked,
                    ElementType = ElementType.Border,
                    ApplyColor = c => checkedItemBorderColor = c
                },
            };

            return elements;
        }

        /// <summary>
        /// The border is removed. Background and text are the only themable parts, with no
        /// enabled-dependent type.
        /// </summary>
        private static IEnumerable<ColorableElement> GetTreeViewElements(TreeView treeView)
        {   
            treeView.BorderStyle = BorderStyle.None;

            ColorableElement[] elements =
            {
                new ColorableElement()
                {
                    ControlType = ControlType.TreeView,
                    ElementType = ElementType.Background,
                    ApplyColor = c => treeView.BackColor = c
                },
                new ColorableElement()
                {
                    ControlType = ControlType.TreeView,
                    ElementType = ElementType.Text,
                    ApplyColor = c => treeView.ForeColor = c
                },
            };

            return elements;
        }

        /// <summary>
        /// Precondition: the control is a Panel or ScrollableControl. Both callers guarantee this;
        /// anything else throws ArgumentOutOfRangeException.
        /// </summary>
        private static IEnumerable<ColorableElement> GetPanelElements(Control control)
        {

            if (control is Panel || control is ScrollableControl)
            {
                ColorableElement[] elements =
                {
                    new ColorableElement()
                    {
                        ControlType = ControlType.Panel,
                        ElementType = ElementType.Background,
                        ApplyColor = c => control.BackColor = c
                    },
                    new ColorableElement()
                    {
                        ControlType = ControlType.Panel,
                        ElementType = ElementType.Text,
                        ApplyColor = c => control.ForeColor = c
                    },
                };
                return elements;
            }
            else
            {
                throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The border color starts as the system active border color and is kept in a captured
        /// local. The Paint handler reads it on every paint, so a Border color applied later shows
        /// at the next redraw.
        /// </summary>
        private static IEnumerable<ColorableElement> GetGroupBoxElements(GroupBox groupBox)
        {
            var borderColor = SystemColors.ActiveBorder;
            // Clears the whole surface with BackColor, then draws the caption at the top-left
            // corner and a solid one-pixel border around the client area with the captured color.
            groupBox.Paint += (sender, pea) =>
            {
                var grb = (GroupBox)sender;
                pea.Graphics.Clear(groupBox.BackColor);
                pea.Graphics.DrawString(grb.Text, grb.Font, new SolidBrush(groupBox.ForeColor), 0, 0);
                ControlPaint.DrawBorder(pea.Graphics, grb.ClientRectangle, borderColor, ButtonBorderStyle.Solid);
            };
            // Background and text write the control directly; Border writes the captured local
            // read by the handler above.
            ColorableElement[] elements =
            {
                new ColorableElement()
                {
                    ControlType = ControlType.GroupBox,
                    ElementType = ElementType.Background,
                    ApplyColor = c => groupBox.BackColor = c
                },
                new ColorableElement()
                {
                    ControlType = ControlType.GroupBox,
                    ElementType = ElementType.Text,
                    ApplyColor = c => groupBox.ForeColor = c
                },
                new ColorableElement()
                {
                    ControlType = ControlType.GroupBox,
                    ElementType = ElementType.Border,
                    ApplyColor = c => borderColor = c
                },
            };

            return elements;
        }

        /// <summary>
        /// Every strip shares the single ColorableToolStrip.Instance renderer. The returned
        /// sequence is lazy: items are visited, and nested builders run, only when the caller
        /// enumerates it, and again on each enumeration. An unsupported item type throws at that
        /// point rather than here.
        /// </summary>
        private static IEnumerable<ColorableElement> GetToolStripElements(ToolStrip toolStrip)
        {
            toolStrip.Renderer = ColorableToolStrip.Instance;
            // Each item goes back through GetComponentElements, so a drop-down button recurses
            // into its drop-down items and a control host into its hosted control.
            return toolStrip.Items.OfType<ToolStripItem>().SelectMany(GetComponentElements);
        }

        /// <summary>
        /// Renderers are replaced on all four edge panels and the content panel, but only the rows
        /// and strips of the top panel are updated.
        /// </summary>
        private static IEnumerable<ColorableElement> GetToolStripContainerElements(ToolStripContainer tsContainer)
        {
            tsContainer.TopToolStripPanel.Renderer = ColorableToolStrip.Instance;
            tsContainer.LeftToolStripPanel.Renderer = ColorableToolStrip.Instance;
            tsContainer.RightToolStripPanel.Renderer = ColorableToolStrip.Instance;
            tsContainer.BottomToolStripPanel.Renderer = ColorableToolStrip.Instance;
            tsContainer.ContentPanel.Renderer = ColorableToolStrip.Instance;

            // Each top row's panel gets the shared renderer, then each ToolStrip placed directly
            // in the top panel.
            tsContainer.TopToolStripPanel.Rows.ForEach(i => i.ToolStripPanel.Renderer = ColorableToolStrip.Instance);
            foreach (var c in tsContainer.TopToolStripPanel.Controls)
            {
                if (c is ToolStrip toolStrip)
                {
                    toolStrip.Renderer = ColorableToolStrip.Instance;
                }
            }

            // A single element gives the container, all its panels, the top panel's strips and the
            // content panel's SplitContainers the same background. There is no Text element here.
            var elements = new[]
            {
                new ColorableElement()
                {
                    ControlType = ControlType.ToolStripPanel,
                    ElementType = ElementType.Background,
                    ApplyColor = color =>
                    {
                        tsContainer.TopToolStripPanel.BackColor = color;
                        tsContainer.LeftToolStripPanel.BackColor = color;
                        tsContainer.RightToolStripPanel.BackColor = color;
                        tsContainer.BottomToolStripPanel.BackColor = color;
                        tsContainer.ContentPanel.BackColor = color;
                        tsContainer.BackColor = color;
                        // Controls are re-read each time the color is applied, so strips added to
                        // the top panel after this call still get the color, though not the
                        // renderer set above.
                        foreach (var c in tsContainer.TopToolStripPanel.Controls)
                        {
                            if (c is ToolStrip toolStrip)
                            {
                                toolStrip.BackColor = color;
                            }
                        }
                        // Only direct SplitContainer children of the content panel are colored;
                        // nested ones and other controls are untouched.
                        foreach (var c in tsContainer.ContentPanel.Controls)
                        {
                            if (c is SplitContainer tsSearch)
                            {
                                tsSearch.BackColor = color;
                            }
                        }
                    }
                },
            };
            return elements;
        }

        /// <summary>
        /// Labels use the ActiveCaption type for both background and text, whatever Enabled is, and
        /// get no EnabledChanged subscription.
        /// </summary>
        private static IEnumerable<ColorableElement> GetLabelElements(Label label)
        {
            var elements = new[]
            {
                new ColorableElement()
                {
                    ControlType = ControlType.ActiveCaption,
                    ElementType = ElementType.Background,
                    ApplyColor = c => label.BackColor = c
                },
                new ColorableElement()
                {
                    ControlType = ControlType.ActiveCaption,
                    ElementType = ElementType.Text,
                    ApplyColor = c => label.ForeColor = c
                },
            };
            return elements;
        }

        /// <summary>
        /// Builds up to three groups. Any combo box gets enabled-dependent background and text. A
        /// ColorableComboBox adds a Border element plus six fixed item and hover-item colors. A
        /// ColorableToolStripComboBox adds thirteen border and arrow colors. So a plain ComboBox
        /// yields 2 elements, a ColorableComboBox 9 and a ColorableToolStripComboBox 22.
        /// </summary>
        private static IEnumerable<ColorableElement> GetComboBoxElements(ComboBox comboBox)
        {
            Func<bool, ControlType> getControlType = enabled => enabled ? ControlType.ComboBox : ControlType.ComboBoxDisabled;

            var elements = new List<ColorableElement>()
            {
                new ColorableElement()
                {
                    ControlType = getControlType(comboBox.Enabled),
                    ElementType = ElementType.Background,
                    ApplyColor = c => comboBox.BackColor = c
                },
                new ColorableElement()
                {
                    ControlType = getControlType(comboBox.Enabled),
                    ElementType = ElementType.Text,
                    ApplyColor = c => comboBox.ForeColor = c
                },
            };

            // Holds the elements whose control type never depends on Enabled; stays null for a
            // plain ComboBox.
            List<ColorableElement> elements2 = null;

            if (comboBox is ColorableComboBox ccb)
            {
                // Added to the first list so the border follows ComboBox and ComboBoxDisabled
                // together with the base elements.
                elements.Add(new ColorableElement()
                {
                    ControlType = getControlType(comboBox.Enabled),
                    ElementType = ElementType.Border,
                    ApplyColor = c => ccb.BorderColor = c
                });
                elements2 = new List<ColorableElement>()
                {
                    new ColorableElement()
                    {
                        ControlType = ControlType.ComboBoxItem,
                        ElementType = ElementType.Background,
                        ApplyColor = c => ccb.ItemBackColor = c
                    },
                    new ColorableElement()
                    {
                        ControlType = ControlType.ComboBoxItem,
                        ElementType = ElementType.Text,
                        ApplyColor = c => ccb.ItemForeColor = c
                    },
                    new ColorableElement()
                    {
                        ControlType = ControlType.ComboBoxItem,
                        ElementType = ElementType.Border,
                        ApplyColor = c => ccb.ItemBorderColor = c
                    },
                    new ColorableElement()
                    {
                        ControlType = ControlType.ComboBoxItemHover,
                        ElementType = ElementType.Background,
                        ApplyColor = c => ccb.HoverItemBackColor = c
                    },
                    new ColorableElement()
                    {
                        ControlType = ControlType.ComboBoxItemHover,
                        ElementType = ElementType.Text,
                        ApplyColor = c => ccb.HoverItemForeColor = c
                    },
                    new ColorableElement()
                    {
                        ControlType = ControlType.ComboBoxItemHover,
                        ElementType = ElementType.Border,
                        ApplyColor = c => ccb.HoverItemBorderColor = c
                    },
                };
                // Disabled, hover and checked states have their own fixed control types here,
                // instead of being swapped on EnabledChanged.
                if (ccb is ColorableToolStripComboBox tscb)
                {
                    elements2.AddRange(new[]
                    {
                        new ColorableElement()
                        {
                            ControlType = ControlType.ToolStripComboBoxDisabled,
                            ElementType = ElementType.Border,
                            ApplyColor = c => tscb.DisabledBorderColor = c
                        },
                        new ColorableElement()
                        {
                            ControlType = ControlType.ToolStripComboBoxHover,
                            ElementType = ElementType.Border,
                            ApplyColor = c => tscb.HoverBorderColor = c
                        },
                        new ColorableElement()
                        {
                            ControlType = ControlType.ToolStripComboBoxChecked,
                            ElementType = ElementType.Border,
                            ApplyColor = c => tscb.CheckedBorderColor = c
                        },
                        new ColorableElement()
                        {
                            ControlType = ControlType.ToolStripComboBoxArrow,
                            ElementType = ElementType.Background,
                            ApplyColor = c => tscb.ArrowBackColor = c
                        },
                        new ColorableElement()
                        {
                            ControlType = ControlType.ToolStripComboBoxArrow,
                            ElementType = ElementType.Text,
                            ApplyColor = c => tscb.GlyphColor = c
                        },
                        new ColorableElement()
                        {
                            ControlType = ControlType.ToolStripComboBoxArrowHover,
                            ElementType = ElementType.Background,
                            ApplyColor = c => tscb.HoverArrowBackColor = c
                        },
                        new ColorableElement()
                        {
                            ControlType = ControlType.ToolStripComboBoxArrowHover,
                            ElementType = ElementType.Text,
                            ApplyColor = c => tscb.HoverGlyphColor = c
                        },
                        new ColorableElement()
                        {
                            ControlType = ControlType.ToolStripComboBoxArrowChecked,
                            ElementType = ElementType.Background,
                            ApplyColor = c => tscb.CheckedArrowBackColor = c
                        },
                        new ColorableElement()
                        {
                            ControlType = ControlType.ToolStripComboBoxArrowChecked,
                            ElementType = ElementType.Text,
                            ApplyColor = c => tscb.CheckedGlyphColor = c
                        },
                        new ColorableElement()
                        {
                            ControlType = ControlType.ToolStripComboBoxArrowDisabled,
                            ElementType = ElementType.Background,
                            ApplyColor = c => tscb.ArrowBackDisabledColor = c
                        },
                        new ColorableElement()
                        {
                            ControlType = ControlType.ToolStripComboBoxArrowDisabled,
                            ElementType = ElementType.Text,
                            ApplyColor = c => tscb.GlyphDisabledColor = c
                        },
                        new ColorableElement()
                        {
                            ControlType = ControlType.ToolStripComboBoxArrowHoverDisabled,
                            ElementType = ElementType.Background,
                            ApplyColor = c => tscb.HoverArrowBackDisabledColor = c
                        },
                        new ColorableElement()
                        {
                            ControlType = ControlType.ToolStripComboBoxArrowHoverDisabled,
                            ElementType = ElementType.Text,
                            ApplyColor = c => tscb.HoverGlyphDisabledColor = c
                        },
                    });
                }
            }

            // Only the first list is subscribed; item and arrow elements keep their fixed types
            // whatever Enabled is.
            SubscribeEnabledChanged(comboBox, elements, getControlType);

            // Concat yields the same element instances, so EnabledChanged updates stay visible
            // through the result. ToArray only snapshots the second list.
            return elements2 != null ? elements.Concat(elements2.ToArray()) : elements;

        }

        /// <summary>
        /// Only text is themable, switching between RadioButton and RadioButtonDisabled.
        /// </summary>
        private static IEnumerable<ColorableElement> GetRadioButtonElements(RadioButton radioButton)
        {
            Func<bool, ControlType> getControlType = enabled => enabled ? ControlType.RadioButton : ControlType.RadioButtonDisabled;

            var elements = new List<ColorableElement>()
            {
                new ColorableElement()
                {
                    ControlType = getControlType(radioButton.Enabled),
                    ElementType = ElementType.Text,
                    ApplyColor = c => radioButton.ForeColor = c
                },
            };
            SubscribeEnabledChanged(radioButton, elements, getControlType);

            return elements;
        }

        /// <summary>
        /// Each background or text value sets both the editor and the calendar month area. For
        /// example, applying a background sets CalendarMonthBackground, then BackColor, to the same
        /// color. The calendar title has separate colors, and nothing depends on Enabled.
        /// </summary>
        private static IEnumerable<ColorableElement> GetDateTimePickerElements(DateTimePicker dateTimePicker)
        {
            var elements = new List<ColorableElement>()
            {
                new ColorableElement()
                {
                    ControlType = ControlType.DateTimePicker,
                    ElementType = ElementType.Background,
                    ApplyColor = c => dateTimePicker.BackColor = dateTimePicker.CalendarMonthBackground = c
                },
                 new ColorableElement()
                {
                    ControlType = ControlType.DateTimePicker,
                    ElementType = ElementType.Text,
                    ApplyColor = c => dateTimePicker.ForeColor = dateTimePicker.CalendarForeColor = c
                },
                 new ColorableElement()
                {
                     ControlType = ControlType.DateTimePickerCalendarTitle,
                     ElementType = ElementType.Background,
                     ApplyColor = c => dateTimePicker.CalendarTitleBackColor = c
                 },
                 new ColorableElement()
                {
                     ControlType = ControlType.DateTimePickerCalendarTitle,
                     ElementType = ElementType.Text,
                     ApplyColor = c => dateTimePicker.CalendarTitleForeColor = c
                 }
            };
            // Only the ColorableDatePicker subclass has a border color to set, so only it yields a
            // fifth element.
            if (dateTimePicker is ColorableDatePicker cdpicker)
            {
                elements.Add(new ColorableElement()
                {
                    ControlType = ControlType.DateTimePicker,
                    ElementType = ElementType.Border,
                    ApplyColor = c => cdpicker.BorderColor = c
                });
            }

            return elements;
        }

        /// <summary>
        /// Colors the tool strip item host with the ToolStripDropDown type. Its inner ComboBox is
        /// not passed to the combo box builder, so no item or border colors are exposed for it.
        /// </summary>
        private static IEnumerable<ColorableElement> GetToolStripComboBoxElements(ToolStripComboBox ddToolStripBtn)
        {
            var elements = new[]
            {
                new ColorableElement()
                {
                    ControlType = ControlType.ToolStripDropDown,
                    ElementType = ElementType.Background,
                    ApplyColor = c => ddToolStripBtn.BackColor = c
                },
                new ColorableElement()
                {
                    ControlType = ControlType.ToolStripDropDown,
                    ElementType = ElementType.Text,
                    ApplyColor = c => ddToolStripBtn.ForeColor = c
                },
            };
            return elements;
        }

        /// <summary>
        /// Yields nothing of its own; it flattens the elements of its drop-down items, recursing
        /// lazily through nested drop-downs on enumeration.
        /// </summary>
        private static IEnumerable<ColorableElement> GetToolStripDropDownButtonElements(
            ToolStripDropDownButton ddToolStripBtn)
        {
            return ddToolStripBtn.DropDownItems.OfType<ToolStripItem>().SelectMany(GetComponentElements);
        }

        /// <summary>
        /// Uses fixed ToolStripTextBox types; as with the combo box item, the inner TextBox is not
        /// visited.
        /// </summary>
        private static IEnumerable<ColorableElement> GetToolStripTextBoxElements(ToolStripTextBox ddToolStripTextBox)
        {
            var elements = new[]
            {
                new ColorableElement()
                {
                    ControlType = ControlType.ToolStripTextBox,
                    ElementType = ElementType.Background,
                    ApplyColor = c => ddToolStripTextBox.BackColor = c
                },
                new ColorableElement()
                {
                    ControlType = ControlType.ToolStripTextBox,
                    ElementType = ElementType.Text,
                    ApplyColor = c => ddToolStripTextBox.ForeColor = c
                },
            };
            return elements;
        }

        /// <summary>
        /// Forwards to the hosted control, which goes through the full control dispatch, including
        /// the disposed check and NotImplementedException for unsupported types.
        /// </summary>
        private static IEnumerable<ColorableElement> GetToolStripControlHostElements(
            ToolStripControlHost control) => GetComponentElements(control.Control);

        /// <summary>
        /// Keeps enabled-dependent elements in sync. On each EnabledChanged it recomputes the
        /// control type from the control's current Enabled and invokes ReApplyColor where one is
        /// set. Elements are changed in place, so the collection passed must hold the instances the
        /// caller received. Each call adds another handler, so building elements twice for one
        /// control subscribes twice.
        /// </summary>
        static void SubscribeEnabledChanged(Control control, IEnumerable<ColorableElement> elements, Func<bool, ControlType> getControlType)
        {
            control.EnabledChanged += (sender, args) =>
            {
                elements.ForEach(e =>
                {
                    e.ControlType = getControlType(control.Enabled);
                    // With no ReApplyColor set, only the control type changes, and the shown
                    // colors stay until they are applied again.
                    e.ReApplyColor?.Invoke(e);
                });
            };
        }
    }
}
