/*
 * Builds the league group card for the home page's league list and wires taps on its header so
 * they reach the page's group-toggle logic. The card's layout is a XAML string parsed at runtime
 * into a DataTemplate, so nothing in it is checked at build time. As each list container gets
 * content, the handler digs the header row out of the realized visual tree by its exact shape and
 * attaches a tap handler. A tap then hands the header's parent grid to LeagueHeader_Tapped. That
 * parent's Tag is bound once to the group item. The template's element order and nesting therefore
 * form a contract with the pattern match below.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Markup;

namespace BelveDex.Win.Views
{
    public sealed partial class HomePage : Page
    {
        // League group card: expandable match list plus a header with chevron,
        // sport / name / meta lines and the upcoming / live / result pills.
        private const string LeagueGroupTemplateXaml = """
<DataTemplate xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
              xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml">
  <Border Margin="0,0,0,12" Padding="12" CornerRadius="10">
    <Grid Tag="{Binding Mode=OneTime}">
      <Grid.RowDefinitions>
        <RowDefinition Height="Auto"/>
        <RowDefinition Height="Auto"/>
      </Grid.RowDefinitions>
      <ItemsControl Grid.Row="1" Margin="0,8,0,0"
                    ItemsSource="{Binding Events, Mode=OneTime}"
                    Visibility="{Binding Expanded, Mode=OneWay, Converter={StaticResource BoolToVis}}">
        <ItemsControl.ItemTemplate>
          <DataTemplate>
            <Border Margin="0,4" Padding="10" CornerRadius="8" BorderThickness="1"
                    Background="{Binding CardBackground, Mode=OneWay}"
                    BorderBrush="{Binding CardBorder, Mode=OneWay}">
              <Grid ColumnSpacing="10">
                <Grid.ColumnDefinitions>
                  <ColumnDefinition Width="4"/>
                  <ColumnDefinition Width="*"/>
                  <ColumnDefinition Width="Auto"/>
                </Grid.ColumnDefinitions>
                <Border CornerRadius="2" Background="{Binding CardAccent, Mode=OneWay}"/>
                <StackPanel Grid.Column="1" Spacing="6">
                  <StackPanel Orientation="Horizontal" Spacing="8">
                    <Image Width="24" Height="24"
                           Source="{Binding HomeBitmap, Mode=OneWay}"
                           Visibility="{Binding HasHomeLogo, Mode=OneWay, Converter={StaticResource BoolToVis}}"/>
                    <Image Width="24" Height="24"
                           Source="{Binding AwayBitmap, Mode=OneWay}"
                           Visibility="{Binding HasAwayLogo, Mode=OneWay, Converter={StaticResource BoolToVis}}"/>
                  </StackPanel>
                  <StackPanel Orientation="Horizontal" Spacing="6">
                    <Border Padding="6,2" CornerRadius="6" BorderThickness="1"
                            Background="{Binding ClockBackground, Mode=OneWay}"
                            BorderBrush="{Binding ClockBorder, Mode=OneWay}"
                            Visibility="{Binding ClockVisible, Mode=OneWay}">
                      <StackPanel Orientation="Horizontal" Spacing="4">
                        <FontIcon FontSize="12" Glyph="&#xE823;" Foreground="{Binding ClockGlyphColor, Mode=OneWay}"/>
                        <TextBlock FontSize="12" Text="{Binding ClockText, Mode=OneWay}" Foreground="{Binding ClockForeground, Mode=OneWay}"/>
                      </StackPanel>
                    </Border>
                    <Border Padding="6,2" CornerRadius="6" BorderThickness="1"
                            Background="{Binding BadgeBackground, Mode=OneWay}"
                            BorderBrush="{Binding BadgeBorder, Mode=OneWay}">
                      <StackPanel Orientation="Horizontal" Spacing="4">
                        <FontIcon FontSize="12" Glyph="{Binding BadgeGlyph, Mode=OneWay}" Foreground="{Binding BadgeGlyphColor, Mode=OneWay}"/>
                        <TextBlock FontSize="12" Text="{Binding BadgeText, Mode=OneWay}" Foreground="{Binding BadgeForeground, Mode=OneWay}"/>
                      </StackPanel>
                    </Border>
                    <TextBlock FontSize="12" VerticalAlignment="Center" Opacity="0.8"
                               Text="{Binding ChannelName, Mode=OneWay}"
                               Visibility="{Binding HasChannel, Mode=OneWay, Converter={StaticResource BoolToVis}}"/>
                  </StackPanel>
                </StackPanel>
                <StackPanel Grid.Column="2" Spacing="6" VerticalAlignment="Center">
                  <Border Padding="10,4" CornerRadius="8" BorderThickness="1"
                          IsHitTestVisible="{Binding CanWatch, Mode=OneWay}"
                          Background="{Binding WatchChipBackground, Mode=OneWay}"
                          BorderBrush="{Binding WatchChipBorder, Mode=OneWay}"
                          Visibility="{Binding WatchChipVisible, Mode=OneWay}">
                    <StackPanel Orientation="Horizontal" Spacing="6">
                      <FontIcon FontSize="14" Glyph="{Binding WatchGlyph, Mode=OneWay}" Foreground="{Binding WatchGlyphColor, Mode=OneWay}"/>
                      <TextBlock Text="{Binding WatchText, Mode=OneWay}" Foreground="{Binding WatchChipForeground, Mode=OneWay}"/>
                    </StackPanel>
                  </Border>
                  <StackPanel Orientation="Horizontal" Spacing="4" HorizontalAlignment="Right"
                              Visibility="{Binding RequestVisible, Mode=OneWay}">
                    <TextBlock FontSize="12" Text="{Binding RequestLabel, Mode=OneWay}"/>
                    <TextBlock FontSize="12" FontWeight="SemiBold"
                               Text="{Binding RequestCount, Mode=OneWay}"
                               Visibility="{Binding RequestCountVisible, Mode=OneWay}"/>
                  </StackPanel>
                </StackPanel>
              </Grid>
            </Border>
          </DataTemplate>
        </ItemsControl.ItemTemplate>
      </ItemsControl>
      <Grid Grid.Row="0" ColumnSpacing="8">
        <Grid.ColumnDefinitions>
          <ColumnDefinition Width="Auto"/>
          <ColumnDefinition Width="*"/>
          <ColumnDefinition Width="Auto"/>
        </Grid.ColumnDefinitions>
        <StackPanel Grid.Column="2" Orientation="Horizontal" Spacing="6" VerticalAlignment="Center">
          <Border Padding="8,2" CornerRadius="8"
                  Visibility="{Binding HasUpcoming, Mode=OneTime, Converter={StaticResource BoolToVis}}">
            <TextBlock FontSize="12" Text="{Binding UpcomingText, Mode=OneTime}"/>
          </Border>
          <Border Padding="8,2" CornerRadius="8"
                  Visibility="{Binding HasLive, Mode=OneTime, Converter={StaticResource BoolToVis}}">
            <TextBlock FontSize="12" Text="{Binding LiveText, Mode=OneTime}"/>
          </Border>
          <Border Padding="8,2" CornerRadius="8"
                  Visibility="{Binding HasResult, Mode=OneTime, Converter={StaticResource BoolToVis}}">
            <TextBlock FontSize="12" Text="{Binding ResultText, Mode=OneTime}"/>
          </Border>
        </StackPanel>
        <TextBlock VerticalAlignment="Center" Text="{Binding Chevron, Mode=OneWay}"/>
        <StackPanel Grid.Column="1" Spacing="2">
          <TextBlock FontSize="12" Opacity="0.7" Text="{Binding Sport, Mode=OneTime}"/>
          <TextBlock FontSize="16" FontWeight="SemiBold" Text="{Binding Name, Mode=OneTime}"/>
          <TextBlock FontSize="12" Opacity="0.7" Text="{Binding MetaText, Mode=OneTime}"/>
        </StackPanel>
      </Grid>
    </Grid>
  </Border>
</DataTemplate>
""";

        /// <summary>
        /// XamlReader.Load returns object, so the result is cast to DataTemplate. Each call parses
        /// the string again and yields a new template. The root element declares its own default
        /// and x namespaces because XamlReader.Load needs them on the root. The markup looks up a
        /// BoolToVis resource, so that key must be resolvable when the template is loaded and
        /// applied. Group counts, names and meta text bind OneTime. Only Expanded, Chevron and the
        /// per-match fields bind OneWay, so only those update after the card first renders.
        /// </summary>
        private static DataTemplate CreateLeagueGroupTemplate() =>
            (DataTemplate)XamlReader.Load(LeagueGroupTemplateXaml);

        /// <summary>A tap on a group's header row toggles the group (the row's parent carries the group).</summary>
        private void LeagueList_ContainerContentChanging(ListViewBase sender, ContainerContentChangingEventArgs args)
        {
            // Recycled containers are skipped. Otherwise the pattern requires the root to be a
            // Border whose child Grid has exactly two children, the second being a Grid. This
            // matches the template only because the ItemsControl is declared before the header
            // Grid, even though the header sits in row 0. Swapping their order in the markup, or
            // adding a third child, makes the match fail, and taps are then silently never wired.
            // A root of any other shape returns the same way.
            if (args.InRecycleQueue || args.ItemContainer.ContentTemplateRoot is not Border { Child: Grid { Children: [_, Grid header] } }) return;
            // The list reuses containers and raises this event again each time one gets new
            // content. Detaching before attaching keeps exactly one subscription on a given header
            // element, so one tap never fires the handler twice.
            header.Tapped -= LeagueHeaderRow_Tapped;
            header.Tapped += LeagueHeaderRow_Tapped;
        }

        /// <summary>
        /// The sender is the header Grid, and its Parent is the outer Grid whose Tag carries the
        /// group item bound by the template. That outer grid, not the header, is what gets passed
        /// on, along with the original event args. The cast assumes the sender is a
        /// FrameworkElement, which holds because the handler is only attached to the matched header
        /// Grid.
        /// </summary>
        private void LeagueHeaderRow_Tapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e) =>
            LeagueHeader_Tapped(((FrameworkElement)sender).Parent, e);
    }
}
