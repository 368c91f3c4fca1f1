using Avalonia.Styling;
namespace CompiledAvaloniaXaml
{
    public partial class DataListStyles
    {
        /// <summary>
        /// Adds the setup-form styles to obj in a fixed order. The method is unsafe because the
        /// segment template below is passed as a function pointer. A null obj throws on the first
        /// Add. Each call appends and nothing is cleared first, so calling it twice on the same
        /// collection adds every style twice.
        /// </summary>
        public static unsafe void PopulateSetupFormStyles(global::System.IServiceProvider s, global::Avalonia.Styling.Styles obj)
        {
            // Order inside this collection matters. When several styles match the same control and
            // set the same property, the one added later wins, so each state style below comes
            // after the style it must override.
            var styles0 = obj;
            {
                // Matches only a control carrying both the setup-form and master-setup-form
                // classes. A plain setup-form gets no minimum width.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Class("master-setup-form"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(global::Avalonia.Layout.Layoutable.MinWidthProperty, 380d)
                    }
                });
                // OfType matches only the exact Window type, not subclasses, so a derived window
                // class with setup-form-window gets none of this. Height follows the content but
                // never drops below 450.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.OfType<global::Avalonia.Controls.Window>().Class("setup-form-window"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Window.SizeToContentProperty, global::Avalonia.Controls.SizeToContent.Height),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Layout.Layoutable.MinHeightProperty, 450d)
                    }
                });
                // Descendant matches any depth below a setup-form control. OfType excludes classes
                // derived from TextBox, so a custom subclass inside the form keeps its own look.
                // Every colour here is a dynamic resource resolved at run time, so the keys must
                // be reachable from the control and the box follows resource changes.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.TextBox>())
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-border")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty,
                            new global::Avalonia.Thickness(1d, 1d, 1d, 1d)),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-surface")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty,
                            new global::Avalonia.Thickness(12d, 10d, 12d, 10d)),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Primitives.TemplatedControl.FontSizeProperty, 14d),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-text")),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.TextBox.VerticalContentAlignmentProperty, global::Avalonia.Layout.VerticalAlignment.Center),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.TextBox.CaretBrushProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-accent")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.TextBox.SelectionBrushProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-accent-subtle")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Animation.Animatable.TransitionsProperty,
                            new global::Avalonia.Animation.Transitions
                            {
                                // Border and background brushes fade over the same 150 ms, so
                                // moving between the hover, focus and error states is animated
                                // rather than instant.
                                new global::Avalonia.Animation.BrushTransition
                                {
                                    // "0:0:0.15" parses as 150 ms. InvariantCulture keeps the
                                    // decimal point from depending on the user's locale.
                                    Duration = global::System.TimeSpan.Parse("0:0:0.15", global::System.Globalization.CultureInfo.InvariantCulture),
                                    Property = global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty
                                },
                                new global::Avalonia.Animation.BrushTransition
                                {
                                    Duration = global::System.TimeSpan.Parse("0:0:0.15", global::System.Globalization.CultureInfo.InvariantCulture),
                                    Property = global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty
                                }
                            })
                    }
                });
                // Fixes the height of the template's PART_BorderElement at 44, but only for
                // single-line boxes. Boxes with the notes-input class or with AcceptsReturn set
                // are excluded, because a fixed 44 would stop them growing and the 120 cap below
                // could never apply. If the theme renames this part, the selector silently matches
                // nothing.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.TextBox>().Not(x0 => x0.Class("notes-input")).Not(x1 => x1.OfType<global::Avalonia.Controls.TextBox>().PropertyEquals(global::Avalonia.Controls.TextBox.AcceptsReturnProperty, true)).Template().OfType<global::Avalonia.Controls.Border>().Name("PART_BorderElement"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(global::Avalonia.Layout.Layoutable.HeightProperty, 44d)
                    }
                });
                // Multiline boxes start their text at the top and grow with content up to 120.
                // Past that, the attached ScrollViewer setting shows a vertical bar only when the
                // text overflows.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.TextBox>().PropertyEquals(global::Avalonia.Controls.TextBox.AcceptsReturnProperty, true))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.TextBox.VerticalContentAlignmentProperty, global::Avalonia.Layout.VerticalAlignment.Top),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Layout.Layoutable.MaxHeightProperty, 120d),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.ScrollViewer.VerticalScrollBarVisibilityProperty, global::Avalonia.Controls.Primitives.ScrollBarVisibility.Auto)
                    }
                });
                // The watermark uses the same size as typed text (14), so the line does not change
                // height when the first character replaces the placeholder.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.TextBox>().Template().OfType<global::Avalonia.Controls.TextBlock>().Name("PART_Watermark"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.TextBlock.ForegroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-text-muted")),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.TextBlock.FontSizeProperty, 14d)
                    }
                });
                // The TextBox state styles target PART_BorderElement inside the template rather
                // than the TextBox. That border is what draws the frame, and a value set only on
                // the TextBox would not reach it in these states.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.TextBox>().Class(":pointerover").Template().OfType<global::Avalonia.Controls.Border>().Name("PART_BorderElement"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Border.BorderBrushProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-border-strong")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Border.BorderThicknessProperty,
                            new global::Avalonia.Thickness(1d, 1d, 1d, 1d)),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Border.BackgroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-surface"))
                    }
                });
                // Focus comes after hover, so a focused box under the pointer shows the accent
                // border, not the strong hover border.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.TextBox>().Class(":focus").Template().OfType<global::Avalonia.Controls.Border>().Name("PART_BorderElement"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Border.BorderBrushProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-accent")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Border.BorderThicknessProperty,
                            new global::Avalonia.Thickness(1d, 1d, 1d, 1d)),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Border.BackgroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-surface"))
                    }
                });
                // Added after the hover and focus styles and setting the same three properties, so
                // a box with a validation error keeps the danger border even while focused or
                // hovered.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.TextBox>().Class(":error").Template().OfType<global::Avalonia.Controls.Border>().Name("PART_BorderElement"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Border.BorderBrushProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-danger")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Border.BorderThicknessProperty,
                            new global::Avalonia.Thickness(1d, 1d, 1d, 1d)),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Border.BackgroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-surface"))
                    }
                });
                // NumericUpDown takes its frame colours on the control itself, not on a template
                // part. The hover, focus and error styles below therefore set the same
                // control-level properties.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.NumericUpDown>())
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-border")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty,
                            new global::Avalonia.Thickness(1d, 1d, 1d, 1d)),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-surface")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty,
                            new global::Avalonia.Thickness(12d, 10d, 12d, 10d)),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Primitives.TemplatedControl.FontSizeProperty, 14d),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-text")),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.NumericUpDown.VerticalContentAlignmentProperty, global::Avalonia.Layout.VerticalAlignment.Center),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Primitives.TemplatedControl.CornerRadiusProperty, new global::Avalonia.CornerRadius(8d, 8d, 8d, 8d))
                    }
                });
                // The height of 44 goes on the PART_Spinner template part so the spinner lines up
                // with the 44-high text boxes. A renamed part makes this selector match nothing.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.NumericUpDown>().Template().OfType<global::Avalonia.Controls.ButtonSpinner>().Name("PART_Spinner"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(global::Avalonia.Layout.Layoutable.HeightProperty, 44d)
                    }
                });
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.NumericUpDown>().Class(":pointerover"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-border-strong")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty,
                            new global::Avalonia.Thickness(1d, 1d, 1d, 1d)),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-surface"))
                    }
                });
                // Added after hover, so focus decides the border when the pointer is also over the
                // control.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.NumericUpDown>().Class(":focus"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-accent")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty,
                            new global::Avalonia.Thickness(1d, 1d, 1d, 1d)),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-surface"))
                    }
                });
                // Sets only the border. The background then comes from the focus or base style,
                // and being added last, the danger border wins over focus and hover.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.NumericUpDown>().Class(":error"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-danger")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty,
                            new global::Avalonia.Thickness(1d, 1d, 1d, 1d))
                    }
                });
                // Same base look as the text boxes, with 8-radius corners on the control.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.ComboBox>())
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-border")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty,
                            new global::Avalonia.Thickness(1d, 1d, 1d, 1d)),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-surface")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty,
                            new global::Avalonia.Thickness(12d, 10d, 12d, 10d)),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Primitives.TemplatedControl.FontSizeProperty, 14d),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-text")),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.ComboBox.VerticalContentAlignmentProperty, global::Avalonia.Layout.VerticalAlignment.Center),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Primitives.TemplatedControl.CornerRadiusProperty, new global::Avalonia.CornerRadius(8d, 8d, 8d, 8d))
                    }
                });
                // The height of 44 goes on the template Border named Background. The name must
                // match the ComboBox template in use, or nothing is resized.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.ComboBox>().Template().OfType<global::Avalonia.Controls.Border>().Name("Background"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(global::Avalonia.Layout.Layoutable.HeightProperty, 44d)
                    }
                });
                // Hover, focus and error set no thickness, so the base thickness of 1 stays in
                // every state.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.ComboBox>().Class(":pointerover"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-border-strong")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-surface"))
                    }
                });
                // Added after hover, so a focused ComboBox under the pointer shows the accent
                // border.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.ComboBox>().Class(":focus"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-accent")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-surface"))
                    }
                });
                // Only the border brush changes on error. Added last, so it wins over the focus
                // accent.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.ComboBox>().Class(":error"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-danger"))
                    }
                });
                // Unlike the other inputs, the height is set on the picker itself. A height of 44
                // minus 10 + 10 padding and 1 + 1 border leaves 22 for the date text.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.CalendarDatePicker>())
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-border")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty,
                            new global::Avalonia.Thickness(1d, 1d, 1d, 1d)),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-surface")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty,
                            new global::Avalonia.Thickness(12d, 10d, 12d, 10d)),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Layout.Layoutable.HeightProperty, 44d),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Primitives.TemplatedControl.FontSizeProperty, 14d),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-text")),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.CalendarDatePicker.VerticalContentAlignmentProperty, global::Avalonia.Layout.VerticalAlignment.Center),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Primitives.TemplatedControl.CornerRadiusProperty, new global::Avalonia.CornerRadius(8d, 8d, 8d, 8d))
                    }
                });
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.CalendarDatePicker>().Class(":pointerover"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-border-strong")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-surface"))
                    }
                });
                // Added after hover, so a focused picker under the pointer shows the accent
                // border.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.CalendarDatePicker>().Class(":focus"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-accent")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-surface"))
                    }
                });
                // The segmented track is 44 high with a border of 1 and padding of 3. That leaves
                // 44 − 2 − 6 = 36 for the segment buttons inside.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.Border>().Class("segmented"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Border.BackgroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-surface-strong")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Border.BorderBrushProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-border")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Border.BorderThicknessProperty,
                            new global::Avalonia.Thickness(1d, 1d, 1d, 1d)),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Border.CornerRadiusProperty,
                            new global::Avalonia.CornerRadius(8d, 8d, 8d, 8d)),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Decorator.PaddingProperty,
                            new global::Avalonia.Thickness(3d, 3d, 3d, 3d)),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Layout.Layoutable.HeightProperty, 44d)
                    }
                });
                // Segments stretch vertically to fill the 36 left inside the track. The unchecked
                // background is a fixed brush, not a dynamic resource, so it does not change with
                // the resource keys. The built-in RadioButton template is replaced here.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.RadioButton>().Class("segment"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty, new global::Avalonia.Media.Immutable.ImmutableSolidColorBrush(16777215u)),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-text-secondary")),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Primitives.TemplatedControl.FontSizeProperty, 13d),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Primitives.TemplatedControl.FontWeightProperty, global::Avalonia.Media.FontWeight.Medium),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty,
                            new global::Avalonia.Thickness(14d, 0d, 14d, 0d)),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Layout.Layoutable.MinWidthProperty, 64d),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty, global::Avalonia.Layout.VerticalAlignment.Stretch),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Input.InputElement.CursorProperty, new global::Avalonia.Input.Cursor(global::Avalonia.Input.StandardCursorType.Hand)),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty, new global::Avalonia.Markup.Xaml.Templates.ControlTemplate
                        {
                            // The template content goes through a deferred factory, so
                            // SegmentTemplates.Build_1 runs with the service provider s each time
                            // the template is applied, not once here.
                            Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::Avalonia.Controls.Control>(
                                (nint)(delegate*<global::System.IServiceProvider, object>)&SegmentTemplates.Build_1,
                                s)
                        })
                    }
                });
                // Hover changes only the text colour. The background stays as set by the base or
                // checked style.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.RadioButton>().Class("segment").Class(":pointerover"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-text"))
                    }
                });
                // Added after hover, so a checked segment under the pointer keeps the accent text
                // and semibold weight.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.RadioButton>().Class("segment").Class(":checked"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-surface")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-accent")),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Primitives.TemplatedControl.FontWeightProperty, global::Avalonia.Media.FontWeight.SemiBold)
                    }
                });
                // PART_Pill must be a Border in the segment template above. The shadow appears
                // only while the segment is checked.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.RadioButton>().Class("segment").Class(":checked").Template().OfType<global::Avalonia.Controls.Border>().Name("PART_Pill"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Border.BoxShadowProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("shadow-segment-active"))
                    }
                });
                // One style for all three button classes through Or, so they share the 38 height.
                // A button with none of these classes keeps its own height.
                styles0.Add(new global::Avalonia.Styling.Style(x => global::Avalonia.Styling.Selectors.Or(
                    x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.Button>().Class("btn-primary"),
                    x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.Button>().Class("btn-secondary"),
                    x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.Button>().Class("btn-delete")))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(global::Avalonia.Layout.Layoutable.HeightProperty, 38d)
                    }
                });
                // Button colours go onto the template's PART_ContentPresenter, the part that
                // paints the button. State styles for hover and press also set values there, so
                // styling only the Button would be outweighed in those states. A radius of 20 on a
                // 38-high button is more than half the height (19), so the ends are fully round.
                // The vertical padding of 8 + 8 leaves 38 − 16 = 22 for the 13-size text.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.Button>().Class("btn-primary").Template().OfType<global::Avalonia.Controls.Presenters.ContentPresenter>().Name("PART_ContentPresenter"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-accent")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Presenters.ContentPresenter.ForegroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-text-on-accent")),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Presenters.ContentPresenter.BorderThicknessProperty, new global::Avalonia.Thickness(0d, 0d, 0d, 0d)),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Presenters.ContentPresenter.CornerRadiusProperty, new global::Avalonia.CornerRadius(20d, 20d, 20d, 20d)),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Presenters.ContentPresenter.PaddingProperty, new global::Avalonia.Thickness(24d, 8d, 24d, 8d)),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Presenters.ContentPresenter.FontSizeProperty, 13d),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Presenters.ContentPresenter.FontWeightProperty, global::Avalonia.Media.FontWeight.Normal),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Animation.Animatable.TransitionsProperty,
                            new global::Avalonia.Animation.Transitions
                            {
                                // Only the background fades, over 150 ms. The foreground changes
                                // at once between states.
                                new global::Avalonia.Animation.BrushTransition
                                {
                                    Property = global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty,
                                    Duration = global::System.TimeSpan.Parse("0:0:0.15", global::System.Globalization.CultureInfo.InvariantCulture)
                                }
                            })
                    }
                });
                // Hover restates the foreground as well as the background, so the text keeps the
                // on-accent colour against the stronger accent.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.Button>().Class("btn-primary").Class(":pointerover").Template().OfType<global::Avalonia.Controls.Presenters.ContentPresenter>().Name("PART_ContentPresenter"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-accent-strong")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.TextBlock.ForegroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-text-on-accent"))
                    }
                });
                // Same values as hover. Pressed is added later, so it wins when both states hold.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.Button>().Class("btn-primary").Class(":pressed").Template().OfType<global::Avalonia.Controls.Presenters.ContentPresenter>().Name("PART_ContentPresenter"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-accent-strong")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.TextBlock.ForegroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-text-on-accent"))
                    }
                });
                // Keeps a disabled primary button at full opacity. The disabled colours set in the
                // next style are then shown as given rather than also faded.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.Button>().Class("btn-primary").Class(":disabled"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(global::Avalonia.Visual.OpacityProperty, 1.0d)
                    }
                });
                // Added after the hover and press styles, so a disabled button under the pointer
                // keeps these colours and never shows the hover background.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.Button>().Class("btn-primary").Class(":disabled").Template().OfType<global::Avalonia.Controls.Presenters.ContentPresenter>().Name("PART_ContentPresenter"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-border")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.TextBlock.ForegroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-text-muted"))
                    }
                });
                // The unchecked background is a fixed brush, not a dynamic resource. The border
                // and background both fade over 150 ms between states.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.Button>().Class("btn-secondary").Template().OfType<global::Avalonia.Controls.Presenters.ContentPresenter>().Name("PART_ContentPresenter"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty, new global::Avalonia.Media.Immutable.ImmutableSolidColorBrush(16777215u)),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Presenters.ContentPresenter.BorderBrushProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-danger-subtle")),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Presenters.ContentPresenter.BorderThicknessProperty, new global::Avalonia.Thickness(1d, 1d, 1d, 1d)),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Presenters.ContentPresenter.ForegroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-danger")),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Presenters.ContentPresenter.CornerRadiusProperty, new global::Avalonia.CornerRadius(20d, 20d, 20d, 20d)),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Presenters.ContentPresenter.PaddingProperty, new global::Avalonia.Thickness(24d, 8d, 24d, 8d)),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Presenters.ContentPresenter.FontSizeProperty, 13d),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Presenters.ContentPresenter.FontWeightProperty, global::Avalonia.Media.FontWeight.Normal),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Animation.Animatable.TransitionsProperty,
                            new global::Avalonia.Animation.Transitions
                            {
                                new global::Avalonia.Animation.BrushTransition
                                {
                                    Property = global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty,
                                    Duration = global::System.TimeSpan.Parse("0:0:0.15", global::System.Globalization.CultureInfo.InvariantCulture)
                                },
                                new global::Avalonia.Animation.BrushTransition
                                {
                                    Property = global::Avalonia.Controls.Presenters.ContentPresenter.BorderBrushProperty,
                                    Duration = global::System.TimeSpan.Parse("0:0:0.15", global::System.Globalization.CultureInfo.InvariantCulture)
                                }
                            })
                    }
                });
                // Hover fills with the subtle danger colour and strengthens the border. The
                // foreground is restated so the theme's hover text colour does not replace it.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.Button>().Class("btn-secondary").Class(":pointerover").Template().OfType<global::Avalonia.Controls.Presenters.ContentPresenter>().Name("PART_ContentPresenter"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-danger-subtle")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Presenters.ContentPresenter.BorderBrushProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-danger")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.TextBlock.ForegroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-danger"))
                    }
                });
                // Same values as hover. Pressed is added later, so it wins when both states hold.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.Button>().Class("btn-secondary").Class(":pressed").Template().OfType<global::Avalonia.Controls.Presenters.ContentPresenter>().Name("PART_ContentPresenter"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-danger-subtle")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Presenters.ContentPresenter.BorderBrushProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-danger")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.TextBlock.ForegroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-danger"))
                    }
                });
                // Keeps a disabled secondary button at full opacity, so the muted colours in the
                // next style are shown unfaded.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.Button>().Class("btn-secondary").Class(":disabled"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(global::Avalonia.Visual.OpacityProperty, 1.0d)
                    }
                });
                // Added after hover and press, so these disabled colours hold even while the
                // pointer is over the button.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.Button>().Class("btn-secondary").Class(":disabled").Template().OfType<global::Avalonia.Controls.Presenters.ContentPresenter>().Name("PART_ContentPresenter"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-surface-strong")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Presenters.ContentPresenter.BorderBrushProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-border")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.TextBlock.ForegroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-text-muted"))
                    }
                });
                // Base look for the delete button, with the same 20 radius, 24 × 8 padding and 150
                // ms fades as the other two button classes.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.Button>().Class("btn-delete").Template().OfType<global::Avalonia.Controls.Presenters.ContentPresenter>().Name("PART_ContentPresenter"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty, new global::Avalonia.Media.Immutable.ImmutableSolidColorBrush(16777215u)),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Presenters.ContentPresenter.BorderBrushProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-danger-subtle")),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Presenters.ContentPresenter.BorderThicknessProperty, new global::Avalonia.Thickness(1d, 1d, 1d, 1d)),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Presenters.ContentPresenter.ForegroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-danger")),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Presenters.ContentPresenter.CornerRadiusProperty, new global::Avalonia.CornerRadius(20d, 20d, 20d, 20d)),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Presenters.ContentPresenter.PaddingProperty, new global::Avalonia.Thickness(24d, 8d, 24d, 8d)),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Presenters.ContentPresenter.FontSizeProperty, 13d),
                        new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Presenters.ContentPresenter.FontWeightProperty, global::Avalonia.Media.FontWeight.Normal),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Animation.Animatable.TransitionsProperty,
                            new global::Avalonia.Animation.Transitions
                            {
                                new global::Avalonia.Animation.BrushTransition
                                {
                                    Property = global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty,
                                    Duration = global::System.TimeSpan.Parse("0:0:0.15", global::System.Globalization.CultureInfo.InvariantCulture)
                                },
                                new global::Avalonia.Animation.BrushTransition
                                {
                                    Property = global::Avalonia.Controls.Presenters.ContentPresenter.BorderBrushProperty,
                                    Duration = global::System.TimeSpan.Parse("0:0:0.15", global::System.Globalization.CultureInfo.InvariantCulture)
                                }
                            })
                    }
                });
                // Hover fills with the subtle danger colour and strengthens the border to the full
                // danger colour.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.Button>().Class("btn-delete").Class(":pointerover").Template().OfType<global::Avalonia.Controls.Presenters.ContentPresenter>().Name("PART_ContentPresenter"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-danger-subtle")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Presenters.ContentPresenter.BorderBrushProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-danger")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.TextBlock.ForegroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-danger"))
                    }
                });
                // Same values as hover. Pressed is added later, so it wins when both states hold.
                styles0.Add(new global::Avalonia.Styling.Style(x => x.Is<global::Avalonia.Controls.Control>().Class("setup-form").Descendant().OfType<global::Avalonia.Controls.Button>().Class("btn-delete").Class(":pressed").Template().OfType<global::Avalonia.Controls.Presenters.ContentPresenter>().Name("PART_ContentPresenter"))
                {
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-danger-subtle")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.Presenters.ContentPresenter.BorderBrushProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-danger")),
                        new global::Avalonia.Styling.Setter(
                            global::Avalonia.Controls.TextBlock.ForegroundProperty,
                            new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("color-danger"))
                    }
                });
            }
        }
    }
}
