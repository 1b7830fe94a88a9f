/*
 * Builds each match row of the page's event list in code instead of a data template, as a
 * WatchCardBorder tree whose properties are all bindings with no explicit source.
 * EventList_ContainerContentChanging creates a card the first time a container needs one, keeps it
 * for later items, and supplies the match by setting the card's DataContext. Every binding in the
 * tree then resolves against that item. Bind and FindConverter are the shared helpers: one builds
 * each binding and the other finds the "BoolToVis" converter that turns flags into visibility.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;

namespace BelveDex.Win.Views
{
    public sealed partial class HomePage
    {
        /// <summary>
        /// Returns a new, unbound card; nothing shows data until a DataContext is assigned,
        /// normally by EventList_ContainerContentChanging.
        /// </summary>
        private WatchCardBorder CreateMatchCard()
        {
            // Looked up once per card and shared by every visibility binding below; FindConverter
            // returns null if the key is absent or the resource is not an IValueConverter.
            var boolToVis = FindConverter("BoolToVis");

            var card = new WatchCardBorder();
            card.Tapped += MatchCard_Tapped;
            // A null path binds Tag to the DataContext object itself, so the card's Tag holds the
            // whole match item rather than one of its properties.
            Bind(card, FrameworkElement.TagProperty, null, BindingMode.OneWay);
            Bind(card, WatchCardBorder.CanWatchProperty, "CanWatch", BindingMode.OneWay);
            Bind(card, Panel.BackgroundProperty, "CardBackground", BindingMode.OneWay);
            Bind(card, Grid.BorderBrushProperty, "CardBorder", BindingMode.OneWay);

            // Added before the body, so the body draws on top of the accent strip within the card.
            var accent = new Border { HorizontalAlignment = HorizontalAlignment.Left };
            Bind(accent, Border.BackgroundProperty, "CardAccent", BindingMode.OneWay);
            card.Children.Add(accent);

            // Children go in this order top to bottom: series, chain, place, the chip row, then
            // the home row and the away row added at the end.
            var body = new StackPanel();
            card.Children.Add(body);

            var series = new TextBlock();
            // OneTime bindings take their value when the DataContext is assigned and ignore later
            // change notifications; they are used for fields treated as fixed per match.
            Bind(series, TextBlock.TextProperty, "Series", BindingMode.OneTime);
            body.Children.Add(series);

            var chain = new TextBlock();
            Bind(chain, TextBlock.TextProperty, "ChainText", BindingMode.OneTime);
            body.Children.Add(chain);

            var place = new TextBlock();
            Bind(place, TextBlock.TextProperty, "PlaceText", BindingMode.OneTime);
            body.Children.Add(place);

            // Chips sit left to right in the order they are added: sport, watch, channel, request
            // button, status badge, clock.
            var chips = new StackPanel { Orientation = Orientation.Horizontal };
            body.Children.Add(chips);

            // Sport chip
            var sportChip = new Border();
            Bind(sportChip, Border.BackgroundProperty, "SportChipBackground", BindingMode.OneTime);
            Bind(sportChip, Border.BorderBrushProperty, "SportChipBorder", BindingMode.OneTime);
            // HasSport collapses the whole sport chip, glyph and text together, through the
            // bool-to-visibility converter.
            Bind(sportChip, UIElement.VisibilityProperty, "HasSport", BindingMode.OneTime, boolToVis);
            var sportContent = new StackPanel { Orientation = Orientation.Horizontal };
            var sportGlyph = new SportGlyphView();
            Bind(sportGlyph, SportGlyphView.SportProperty, "Sport", BindingMode.OneTime);
            Bind(sportGlyph, SportGlyphView.GlyphColorProperty, "SportGlyphColor", BindingMode.OneTime);
            sportContent.Children.Add(sportGlyph);
            var sportText = new TextBlock();
            Bind(sportText, TextBlock.TextProperty, "SportChip", BindingMode.OneTime);
            Bind(sportText, TextBlock.ForegroundProperty, "SportChipForeground", BindingMode.OneTime);
            sportContent.Children.Add(sportText);
            sportChip.Child = sportContent;
            chips.Children.Add(sportChip);

            // Watch chip
            var watchChip = new Border();
            // The watch chip's bindings are OneWay, so its colours, glyph and text follow change
            // notifications from the item while the card shows it.
            Bind(watchChip, Border.BackgroundProperty, "WatchChipBackground", BindingMode.OneWay);
            Bind(watchChip, Border.BorderBrushProperty, "WatchChipBorder", BindingMode.OneWay);
            Bind(watchChip, UIElement.VisibilityProperty, "WatchChipVisible", BindingMode.OneWay, boolToVis);
            var watchContent = new StackPanel { Orientation = Orientation.Horizontal };
            var watchGlyph = new ChipGlyphView();
            Bind(watchGlyph, ChipGlyphView.KindProperty, "WatchGlyph", BindingMode.OneWay);
            Bind(watchGlyph, ChipGlyphView.GlyphColorProperty, "WatchGlyphColor", BindingMode.OneWay);
            watchContent.Children.Add(watchGlyph);
            var watchText = new TextBlock();
            Bind(watchText, TextBlock.TextProperty, "WatchText", BindingMode.OneWay);
            Bind(watchText, TextBlock.ForegroundProperty, "WatchChipForeground", BindingMode.OneWay);
            watchContent.Children.Add(watchText);
            watchChip.Child = watchContent;
            chips.Children.Add(watchChip);

            // Channel chip
            var channelChip = new Border();
            Bind(channelChip, UIElement.VisibilityProperty, "HasChannel", BindingMode.OneWay, boolToVis);
            var channelName = new TextBlock();
            Bind(channelName, TextBlock.TextProperty, "ChannelName", BindingMode.OneWay);
            channelChip.Child = channelName;
            chips.Children.Add(channelChip);

            // Request button
            var requestButton = new HandButton();
            requestButton.Click += Request_Click;
            // Like the card's Tag, this binds to the item itself, so the button's Tag is the same
            // match object as the card's.
            Bind(requestButton, FrameworkElement.TagProperty, null, BindingMode.OneWay);
            Bind(requestButton, UIElement.VisibilityProperty, "RequestVisible", BindingMode.OneWay, boolToVis);
            var requestContent = new StackPanel { Orientation = Orientation.Horizontal };
            var requestLabel = new TextBlock();
            Bind(requestLabel, TextBlock.TextProperty, "RequestLabel", BindingMode.OneWay);
            requestContent.Children.Add(requestLabel);
            var requestCount = new TextBlock();
            Bind(requestCount, TextBlock.TextProperty, "RequestCount", BindingMode.OneWay);
            // The count has its own visibility flag, separate from RequestVisible, so the label
            // can show without a number.
            Bind(requestCount, UIElement.VisibilityProperty, "RequestCountVisible", BindingMode.OneWay, boolToVis);
            requestContent.Children.Add(requestCount);
            requestButton.Content = requestContent;
            chips.Children.Add(requestButton);

            // Status badge
            var badge = new Border();
            Bind(badge, Border.BackgroundProperty, "BadgeBackground", BindingMode.OneWay);
            Bind(badge, Border.BorderBrushProperty, "BadgeBorder", BindingMode.OneWay);
            var badgeContent = new StackPanel { Orientation = Orientation.Horizontal };
            var badgeGlyph = new ChipGlyphView();
            Bind(badgeGlyph, ChipGlyphView.KindProperty, "BadgeGlyph", BindingMode.OneWay);
            Bind(badgeGlyph, ChipGlyphView.GlyphColorProperty, "BadgeGlyphColor", BindingMode.OneWay);
            badgeContent.Children.Add(badgeGlyph);
            var badgeText = new TextBlock();
            Bind(badgeText, TextBlock.TextProperty, "BadgeText", BindingMode.OneWay);
            Bind(badgeText, TextBlock.ForegroundProperty, "BadgeForeground", BindingMode.OneWay);
            badgeContent.Children.Add(badgeText);
            badge.Child = badgeContent;
            chips.Children.Add(badge);

            // Clock
            var clock = new Border();
            Bind(clock, Border.BackgroundProperty, "ClockBackground", BindingMode.OneWay);
            Bind(clock, Border.BorderBrushProperty, "ClockBorder", BindingMode.OneWay);
            Bind(clock, UIElement.VisibilityProperty, "ClockVisible", BindingMode.OneWay, boolToVis);
            var clockContent = new StackPanel { Orientation = Orientation.Horizontal };
            var clockGlyph = new ChipGlyphView();
            // Only the glyph colour is bound here; the glyph's kind is never set by this method.
            Bind(clockGlyph, ChipGlyphView.GlyphColorProperty, "ClockGlyphColor", BindingMode.OneWay);
            clockContent.Children.Add(clockGlyph);
            var clockText = new TextBlock();
            Bind(clockText, TextBlock.TextProperty, "ClockText", BindingMode.OneWay);
            Bind(clockText, TextBlock.ForegroundProperty, "ClockForeground", BindingMode.OneWay);
            clockContent.Children.Add(clockText);
            clock.Child = clockContent;
            chips.Children.Add(clock);

            // Teams
            var homeLabel = new TextBlock();
            Bind(homeLabel, TextBlock.TextProperty, "HomeLabel", BindingMode.OneTime);
            var awayLabel = new TextBlock();
            Bind(awayLabel, TextBlock.TextProperty, "AwayLabel", BindingMode.OneTime);

            // Each logo is a Grid that stacks the initials and the image in the same cell; the
            // image, added second, draws over the initials.
            var awayLogo = new Grid();
            var awayInitials = new TextBlock();
            Bind(awayInitials, TextBlock.TextProperty, "AwayInitials", BindingMode.OneTime);
            awayLogo.Children.Add(awayInitials);
            var awayImage = new Image();
            Bind(awayImage, Image.SourceProperty, "AwayBitmap", BindingMode.OneWay);
            // When HasAwayLogo is false the image collapses and the initials underneath show
            // instead.
            Bind(awayImage, UIElement.VisibilityProperty, "HasAwayLogo", BindingMode.OneWay, boolToVis);
            awayLogo.Children.Add(awayImage);

            var homeLogo = new Grid();
            var homeInitials = new TextBlock();
            Bind(homeInitials, TextBlock.TextProperty, "HomeInitials", BindingMode.OneTime);
            homeLogo.Children.Add(homeInitials);
            var homeImage = new Image();
            Bind(homeImage, Image.SourceProperty, "HomeBitmap", BindingMode.OneWay);
            Bind(homeImage, UIElement.VisibilityProperty, "HasHomeLogo", BindingMode.OneWay, boolToVis);
            homeLogo.Children.Add(homeImage);

            // The home logo is built after the away logo, but its row is added to the body first,
            // so home appears above away.
            var homeRow = new StackPanel { Orientation = Orientation.Horizontal };
            homeRow.Children.Add(homeLogo);
            homeRow.Children.Add(homeLabel);
            body.Children.Add(homeRow);

            var awayRow = new StackPanel { Orientation = Orientation.Horizontal };
            awayRow.Children.Add(awayLogo);
            awayRow.Children.Add(awayLabel);
            body.Children.Add(awayRow);

            return card;
        }

        /// <summary>Each EventList container shows its match as a card from CreateMatchCard.</summary>
        private void EventList_ContainerContentChanging(ListViewBase sender, ContainerContentChangingEventArgs args)
        {
            // Containers waiting in the recycle queue get no card or data.
            if (args.InRecycleQueue) return;
            // A container that already holds a card is reused as is; only a container whose
            // content is not a WatchCardBorder gets a newly built card, which also becomes its
            // content.
            if (args.ItemContainer.Content is not WatchCardBorder card) args.ItemContainer.Content = card = CreateMatchCard();
            // Setting the DataContext re-evaluates every binding on the card against the new item,
            // which is how a reused card switches from its previous match.
            card.DataContext = args.Item;
            // Marks the event handled once the card has its item.
            args.Handled = true;
        }

        /// <summary>
        /// Looks in the page's own resources first, then the application's, and returns the first
        /// match cast to IValueConverter.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            if (Resources.ContainsKey(key))
            {
                // The as cast yields null if a resource under this key exists but is not a
                // converter; the application resources are then not checked.
                return Resources[key] as IValueConverter;
            }
            if (Application.Current.Resources.ContainsKey(key))
            {
                return Application.Current.Resources[key] as IValueConverter;
            }
            // Returned when neither dictionary has the key; Bind then creates its binding without
            // a converter.
            return null;
        }

        /// <summary>
        /// Creates one binding with no Source or ElementName, so it resolves against the target's
        /// inherited DataContext.
        /// </summary>
        private static void Bind(FrameworkElement target, DependencyProperty property, string path, BindingMode mode, IValueConverter converter = null)
        {
            var binding = new Binding { Mode = mode, Converter = converter };
            // With no path the binding targets the source object itself; CreateMatchCard passes
            // null for the Tag bindings.
            if (path != null)
            {
                binding.Path = new PropertyPath(path);
            }
            // SetBinding replaces any binding already set on this property of the target.
            target.SetBinding(property, binding);
        }
    }
}
