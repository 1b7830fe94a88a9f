using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using BelveDex.Win.Models;
using BelveDex.Win.Views;

namespace BelveDex.Win.Tests;

public class HomePageTests
{
    [Fact]
    public void MatchCardShowsTheBoundMatch()
    {
        var page = new HomePage();
        var card = TestHost.Call<WatchCardBorder>(page, "CreateMatchCard");
        var ev = new MatchEvent { Slug = "a-vs-b", Title = "A vs B", Status = "live", Sport = "Cricket", Tournament = "Premier T20",
                                  Home = "Royal Tigers", Away = "Lions", HasStream = true, ChannelName = "Sports 1" };
        card.DataContext = ev;
        string[] Texts() => TestHost.Tree(card).OfType<TextBlock>().Select(t => t.Text).ToArray();
        Assert.Same(ev, card.Tag);
        Assert.True(card.CanWatch);
        Assert.Contains("Premier T20", Texts());
        Assert.Contains("CRICKET", Texts());
        Assert.Contains("Watch", Texts());
        Assert.Contains("Sports 1", Texts());
        Assert.Contains("LIVE", Texts());
        Assert.Contains("RT", Texts());
        ev.HasStream = false;
        Assert.Contains("Not stream", Texts());
        Assert.DoesNotContain("Sports 1", Texts());
    }
}
