/*
 * Checks the list behaviour shared through BaseViewModel on the address list. It covers paging on
 * scroll, a search resetting paging, a pull keeping the search, and the marks on the sort and
 * filter buttons. Paging is observed in two ways: through the view model's currentPage, and by
 * counting server requests for Addresses through RequestLogged.
 */
using System.Linq;
using elleDor.Classes.Tools;
using elleDor.Views;
using Xamarin.Forms;
using Xunit;

namespace elleDor.Tests
{
    /// <summary>
    /// What every list shares (BaseViewModel): paging, search, sort and filter.
    /// </summary>
    public class ListFunctionTests
    {
        /// <summary>
        /// Casts the binding context of the topmost visible page. The cast throws
        /// InvalidCastException when that page is not bound to a BaseViewModel, so call this only
        /// while a list page is shown.
        /// </summary>
        private static BaseViewModel ViewModel(TestApp app) => (BaseViewModel)app.Host.VisiblePages().Last().BindingContext;

        [Fact]
        public void PagingAppendsTheNextPageAndStopsAtTheTotal()
        {
            using var app = new TestApp();
            var requests = 0;
            // Counts each logged request line that names Addresses, so the test can tell whether a
            // scroll reached the server.
            app.Server.RequestLogged += line => requests += line.Contains(" Addresses") ? 1 : 0;
            app.Do("menu", "tap Adressen");
            Assert.Contains("list lstAddresses: 50 items", app.Output);

            // A page that fails to load is asked for again by the next scroll.
            app.Server.Stop();
            // With the server stopped the load fails and currentPage stays at 1. After a restart
            // on the same port, the same page is asked for again.
            app.Do("scroll lstAddresses");
            Assert.Equal(1, ViewModel(app).currentPage);
            app.Server.Start(app.Server.Port);

            app.Do("scroll lstAddresses");
            // Page two adds 14 rows to the first 50, reaching the total of 64.
            Assert.Contains("list lstAddresses: 64 items", app.Output);
            Assert.Equal(2, ViewModel(app).currentPage);
            var asked = requests;
            app.Do("scroll lstAddresses");
            Assert.Contains("list lstAddresses: 64 items", app.Output);
            // Once the list holds the total, a further scroll sends no request, so the counter is
            // unchanged.
            Assert.Equal(asked, requests);
        }

        [Fact]
        public void SearchStartsAgainAtPageOne()
        {
            using var app = new TestApp();
            // A search after a scroll resets currentPage to 1 and replaces the list with the two
            // hits.
            app.Do("menu", "tap Adressen", "scroll lstAddresses", "type txtSearch Klein", "enter txtSearch");
            Assert.Equal(1, ViewModel(app).currentPage);
            Assert.Contains("list lstAddresses: 2 items", app.Output);
            Assert.Contains("KLEIN-HEIZ", app.Output);
        }

        [Fact]
        public void PullingAListLoadsItAgainWithTheSearchKept()
        {
            using var app = new TestApp();
            app.Do("menu", "tap Adressen", "type txtSearch Hamburg", "enter txtSearch");
            // The row changes on the server after the search, so only a real reload can show the
            // new match code. Six items prove the Hamburg search was kept.
            app.Server.Data["Addresses"].Find(2).SetElementValue("Matchcode", "SCHNEIDER-NEU");
            app.Do("pull lstAddresses");
            Assert.Contains("list lstAddresses: 6 items", app.Output);
            Assert.Contains("[0] K10002 | SCHNEIDER-NEU", app.Output);
            // The RefreshView wrapping the list must stop its refreshing state once the reload
            // ends.
            Assert.False(((RefreshView)app.Host.Find("lstAddresses").Parent).IsRefreshing);
        }

        [Fact]
        public void SortAndFilterAreStoredAndMarkTheirButtons()
        {
            using var app = new TestApp();
            app.Do("menu", "tap Adressen");
            var sort = (Button)app.Host.Find("cmdListViewSort");
            var filter = (Button)app.Host.Find("cmdListViewFilter");
            // A marked button has a half-opaque green background, and an unmarked one has any
            // other background.
            var marked = ColorConstants.Green.ToOpacity(0.5);
            Assert.NotEqual(marked, sort.BackgroundColor);

            // Sorting by Ort marks only the sort button and moves a different address to the top
            // of the list.
            app.Do("tap cmdListViewSort", "tap Ort");
            Assert.Equal(marked, sort.BackgroundColor);
            Assert.NotEqual(marked, filter.BackgroundColor);
            Assert.Contains("[0] K10008 | WAGNER-SAN", app.Output);

            // The Kunden filter marks the filter button and drops the entry L70005, which is not a
            // customer.
            app.Do("tap cmdListViewFilter", "tap Kunden");
            Assert.Equal(marked, filter.BackgroundColor);
            Assert.DoesNotContain("L70005", app.Output);
        }
    }
}
