/*
 * Checks the rules of the shared news library against fixed inputs. These cover NewsML JSON parsed
 * into NewsDTO, the derived News properties, and category and transmission-type rules. They also
 * cover date and duration text, search filters turned into query parameters, the news list view
 * model, network errors, token storage, push topics, converters and the logger. Tests that talk
 * HTTP point the static ContextHelper.BASE_URL at a FakeServer and queue its replies first.
 * Several tests change process-wide state (data folder, culture, TZ, logger level) and put it
 * back, which relies on the collection running tests one at a time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Flurl;
using Flurl.Http;
using NewsExchangeCommon.Converters;
using NewsExchangeCommon.Core;
using NewsExchangeCommon.Extensions;
using NewsExchangeCommon.Models;
using NewsExchangeCommon.Models.Exceptions;
using NewsExchangeCommon.Models.Realm;
using NewsExchangeCommon.Repositories;
using NewsExchangeCommon.ViewModels;
using NewsExchangeCommon.Wrappers;
using Newtonsoft.Json;
using Plugin.FirebasePushNotification;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace NewsExchange.Tests
{
    [Collection("app")]
    public class RuleTests
    {
        /// <summary>
        /// Taking the fixture makes xUnit start the backend and the first phone before these tests
        /// run.
        /// </summary>
        public RuleTests(AppFixture app) { }

        /// <summary>
        /// UNIT and DURATION are replaced per theory case. The top-level slug "top" differs from
        /// metadata's "meta", and the test expects the metadata one.
        /// </summary>
        const string Newsml = @"{""duration"":5,""slug"":""top"",""metadata"":{""slug"":""meta""},""scheduledStartStamp"":1700000000999,""newsml"":{
""metaScheduleds"":[{""qcode"":""q"",""live"":true}],""itemPartMetas"":[{""iconRef"":""i""}],""remoteContents"":[
{""contentType"":""image/jpeg"",""href"":""mediaFolder/a.jpg"",""durationUnit"":""seconds"",""duration"":7},
{""contentType"":""video/mp4"",""href"":""mediaFolder/clip.mp4"",""durationUnit"":""UNIT"",""duration"":DURATION}],
""categories"":[{""qcode"":""Science"",""name"":""n""}],""lastModified"":""1700000000"",""guid"":""g1"",""itemState"":""usable"",
""mainCreator"":{""qcode"":""c"",""name"":""Creator"",""location"":""Geneva""},
""contentMeta"":{""shotlist"":""a</br>b<br/>c<br>"",""serviceId"":""NEWS"",""transmissionType"":""ERNO"",""headline"":""h"",""dopesheet"":""d<br/>"",""dateline"":""dl""},
""itemMeta"":{""restrictions"":""A"",""additionalRestrictions"":""B""}}}";

        /// <summary>
        /// Worked cases: 90500 milliseconds gives 90 s, as 90.5 is cut down. 75 seconds stays 75.
        /// For minutes, the expected 5 matches the JSON's top-level duration rather than 3 × 60.
        /// </summary>
        [Theory]
        [InlineData("milliseconds", 90500, 90)]
        [InlineData("seconds", 75, 75)]
        [InlineData("minutes", 3, 5)]
        public void NewsmlFillsTheDtoAndTheNewsBuiltFromIt(string unit, int duration, long seconds)
        {
            var dto = JsonConvert.DeserializeObject<NewsDTO>(Newsml.Replace("UNIT", unit).Replace("DURATION", duration.ToString()));
            Assert.Equal(seconds, dto.duration);
            // lastModified "1700000000" comes back as the number 1700000000 in lastUpdate.
            Assert.Equal(("meta", 1700000000L, "g1", "usable"), (dto.slug, dto.lastUpdate, dto.guid, dto.itemState));
            Assert.Equal(("c", "Creator", "Geneva"), (dto.creator, dto.creatorName, dto.location));
            Assert.Equal(("NEWS", "ERNO", null, "h", "dl"), (dto.serviceId, dto.transmissionType, dto.refinedTypeQcode, dto.headline, dto.dateline));
            // restrictions and additionalRestrictions are joined by a newline: "A" and "B" give
            // "A\nB".
            Assert.Equal("A\nB", dto.restrictions);
            Assert.True(dto.schedules.Single().live);
            // The stamp 1700000000999 ms is expected as 1700000000 s in local time, so the
            // trailing 999 ms are dropped.
            Assert.Equal(DateTimeOffset.FromUnixTimeSeconds(1700000000).LocalDateTime, dto.scheduledStart);
            var news = new News(dto);
            // "a</br>b<br/>c<br>" gives "abc<br>": the first two break forms are removed and the
            // plain trailing "<br>" stays. Filename is the last path segment of the video href,
            // not the image one.
            Assert.Equal(("abc<br>", "d", "clip.mp4"), (news.Shotlist, news.Dopesheet, news.Filename));
            // qcode "Science" gives the upper-cased name "SCIENCE" and the image "type" + qcode.
            Assert.Equal(("SCIENCE", "typeScience"), (news.CategoryName, news.CategoryImage));
            Assert.Equal(("i", "Science", 2), (news.ItemMetas.Single().IconRef, news.Categories.Single().Qcode, news.RemoteContents.Count));
        }

        [Fact]
        public void NewsmlParsingStopsAtAMissingRequiredKey()
        {
            var dto = JsonConvert.DeserializeObject<NewsDTO>(@"{""newsml"":{""categories"":[{""qcode"":""X""}],""lastModified"":""1700000000000"",
""itemState"":""usable"",""contentMeta"":{""headline"":""h"",""dopesheet"":""d"",""dateline"":""dl""}}}");
            // Values met before parsing stops are kept, here categories and the 13-digit
            // lastModified. The ones after stay null.
            Assert.Equal("X", dto.categories.Single().qcode);
            Assert.Equal(1700000000000L, dto.lastUpdate);
            Assert.Null(dto.itemState);
            Assert.Null(dto.headline);
        }

        [Fact]
        public void StoredNewsReadBackKeepsItsCategories()
        {
            // AppDataDirectory is static and read by other tests, hence the finally that puts it
            // back.
            var (before, folder, copy) = (FileSystem.AppDataDirectory, AppFixture.NewFolder(), AppFixture.NewFolder());
            Directory.CreateDirectory(folder);
            Directory.CreateDirectory(copy);
            try
            {
                FileSystem.AppDataDirectory = folder;
                // Categories given as "EUROPE,Science" must read back in the same order.
                new NewsRepository().Save(Item("EUROPE,Science"));
                // The next start of the app reads the stored file afresh.
                File.Copy(Path.Combine(folder, "default.realm"), Path.Combine(copy, "default.realm"));
                FileSystem.AppDataDirectory = copy;
                Assert.Equal("EUROPE Science", string.Join(" ", new NewsRepository().GetAll().Single().Categories.Select(c => c.Qcode)));
            }
            finally
            {
                FileSystem.AppDataDirectory = before;
            }
        }

        /// <summary>
        /// Builds a News from a DTO with empty lists and metadata, varying only the categories and
        /// three codes. An empty string gives no categories.
        /// </summary>
        static News Item(string categories, string service = null, string refined = null, string type = null) => new News(new NewsDTO
        {
            metadata = new MetadataDTO(), serviceId = service, refinedTypeQcode = refined, transmissionType = type,
            schedules = new List<MetaScheduledDTO>(), itemMetas = new List<ItemMetaDTO>(), remoteContents = new List<RemoteContentDTO>(),
            categories = categories.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(q => new NamedObjectDTO { qcode = q }).ToList()
        });

        /// <summary>
        /// Traces: GRAPHIC wins over a SPORTS service. Refined FOOTBALL gives
        /// "FOOTBALL"/sportSoccer. WINTER_SPORTS turns its underscore into a space. Type SNE gives
        /// typeLive but keeps the name SPORTS. LOOK gives "LOOK AT THIS!" with no image.
        /// "X,AFRICA,EUROPE" gives EUROPE, not the first-listed AFRICA. AUSTRALASIA is named
        /// ASIA-PACIFIC. Lower-case "Europe" matches no rule and comes out as given, with no image.
        /// </summary>
        [Theory]
        [InlineData("EUROPE,GRAPHIC", "SPORTS", null, null, "Graphic content", "typeGraphic")]
        [InlineData("X", "SPORTS", "FOOTBALL", null, "FOOTBALL", "sportSoccer")]
        [InlineData("SPORTS,LOOK", null, "WINTER_SPORTS", null, "WINTER SPORTS", "typeSport")]
        [InlineData("SPORTS", null, null, "SNE", "SPORTS", "typeLive")]
        [InlineData("Business,LOOK", null, null, null, "LOOK AT THIS!", null)]
        [InlineData("X,AFRICA,EUROPE", null, null, null, "EUROPE", "typeRegional")]
        [InlineData("AUSTRALASIA", null, null, null, "ASIA-PACIFIC", "typeRegional")]
        [InlineData("Europe,Y", null, null, null, "Europe", null)]
        public void CategoryNameAndImageFollowTheFirstMatchingRule(string categories, string service, string refined, string type, string name, string image)
        {
            var news = Item(categories, service, refined, type);
            Assert.Equal((name, image), (news.CategoryName, news.CategoryImage));
        }

        /// <summary>
        /// -30 h is "yesterday", -50 h is "2 days ago", and -200 min is "3h 20m ago". 90 s is "in
        /// 1m", so minutes are cut down. Future cases add 30 s so the time between setting
        /// ScheduledStart and reading PrettyDateTime cannot drop them below the expected whole
        /// minute.
        /// </summary>
        [Theory]
        [InlineData(-30 * 3600, "yesterday")]
        [InlineData(-50 * 3600, "2 days ago")]
        [InlineData(-200 * 60, "3h 20m ago")]
        [InlineData(-40, "0m ago")]
        [InlineData(30 * 3600 + 30, "tomorrow")]
        [InlineData(50 * 3600 + 30, "in 2 days")]
        [InlineData(200 * 60 + 30, "in 3h 20m")]
        [InlineData(90, "in 1m")]
        public void PrettyDateTimeIsRelativeToNow(int seconds, string expected)
        {
            var news = Item("");
            news.ScheduledStart = DateTimeOffset.Now.AddSeconds(seconds);
            Assert.Equal(expected, news.PrettyDateTime);
        }

        [Fact]
        public void DurationAndDateStrings()
        {
            var news = Item("");
            news.Duration = 3725;
            // 3725 s is 62 min 5 s. Minutes are not folded into hours, and seconds are padded to
            // two digits.
            Assert.Equal("62'05\"", news.DurationString);
            news.Duration = 45;
            Assert.Equal("00'45\"", news.DurationString);
            news.ScheduledStart = new DateTimeOffset(2024, 3, 5, 9, 7, 0, TimeSpan.FromHours(5));
            // 9:07 is the hour in the value's own +5 offset, with no zero padding.
            Assert.Equal(("05.03.24 9:07", "05.03.24"), (news.PrettyDateTimeSecondary, news.PrettyDate));
        }

        [Fact]
        public void SearchFiltersBecomeQueryParametersOnlyWhenSet()
        {
            var filters = new SearchFilters
            {
                SelectedCategories = { "MIDDLE-EAST", "X" }, SelectedSource = "S1", SelectedTransmissionTypes = { "NE#", "EVF" },
                FromDate = new DateTime(2024, 3, 5, 14, 7, 9), ToDate = new DateTime(2024, 12, 31, 23, 0, 0),
                Limit = 20, Offset = 30, StartCdnId = "c9", Search = "a b&c", IncludeNonDiffused = "7"
            };
            // Dates are sent alike whatever the phone's date separator, in UTC whatever its time zone (here UTC+9).
            var culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            culture.DateTimeFormat.DateSeparator = ".";
            CultureInfo.CurrentCulture = culture;
            // ClearCachedData makes TimeZoneInfo read TZ again. Both settings are restored right
            // after the URL is built, before any assert can fail and leave them changed.
            var zone = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
            TimeZoneInfo.ClearCachedData();
            var url = new FlurlClient("http://127.0.0.1/").Request("news").WithSearchFilters(filters).Url;
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // At UTC+9, 14:07:09 becomes 05:07:09z and 23:00 becomes 14:00:00z. The dates keep "/"
            // despite the "." separator. MIDDLE-EAST is sent as MIDDLEEAST and NE# as NE_D.
            var expected = "categories=MIDDLEEAST,X sources=S1 transmissionTypes=NE_D,EVF startDate=05/03/24T05:07:09z stopDate=31/12/24T14:00:00z "
                + "limit=20 offset=30 startCdnid=c9 text=a b&c includeNonDiffused=7";
            Assert.Equal(expected, string.Join(" ", url.QueryParams.Select(p => p.Name + "=" + p.Value)));
            // QueryParams holds decoded values, while the final URL encodes the space as %20 and &
            // as %26.
            Assert.Contains("&text=a%20b%26c&", url.ToString());
            // A zero Limit and empty strings count as unset, so no parameter at all is sent.
            var none = new SearchFilters { Limit = 0, Search = "", StartCdnId = "" };
            Assert.Empty(new FlurlClient("http://127.0.0.1/").Request("news").WithSearchFilters(none).Url.QueryParams);
        }

        [Fact]
        public void BlacklistsAndOrdersOfNamedObjects()
        {
            // NEWS and SPORTS are dropped, but "news" stays, so the blacklist is case-sensitive.
            // MIDDLEEAST is shown as MIDDLE-EAST. WF and SNEC are dropped, and NE_D is shown as
            // NE#.
            var categories = new[] { "NEWS", "news", "MIDDLEEAST", "SPORTS" }.Select(q => new Category { Qcode = q }).DisplayedCategories();
            Assert.Equal("news MIDDLE-EAST", string.Join(" ", categories.Select(c => c.DisplayedCategoryName())));
            var types = new[] { "WF", "NE_D", "SNEC", "ENS" }.Select(q => new TransmissionType { Qcode = q }).DisplayedTransmissionTypes();
            Assert.Equal("NE# ENS", string.Join(" ", types.Select(t => t.DisplayedTransmissionTypeName())));
            // EUROPE given twice comes out once, while X given twice stays twice.
            Assert.Equal("AFRICA EUROPE X X", string.Join(" ", new[] { "EUROPE", "X", "AFRICA", "X", "EUROPE" }.OrderCategories()));
            Assert.Equal("ELTATIA NE# Z", string.Join(" ", new[] { "Z", "NE#", "ELTATIA" }.OrderTransmissionTypes()));
        }

        [Fact]
        public async Task NewsListMergesNewestFirstAndAFilterChangeReplacesIt()
        {
            using var server = new FakeServer();
            ContextHelper.BASE_URL = server.Url;
            var vm = new NewsListViewModel();
            // The first page holds b (10 h) and c (8 h). The second brings a, b again, d and e.
            // Merged newest first, this gives e 11, b 10, a 9, c 8, d 7, with b only once.
            server.Reply(FakeServer.News(("b", 10), ("c", 8)));
            await vm.LoadNews();
            server.Reply(FakeServer.News(("a", 9), ("b", 10), ("d", 7), ("e", 11)));
            await vm.LoadNews(false, true);
            Assert.Equal("e b a c d", string.Join(" ", vm.News.Select(n => n.CdnId)));
            // Changing the filter makes the next load replace the list: y 5, x 1. The request
            // carries includeNonDiffused=7.
            vm.FilterSelected = 2;
            server.Reply(FakeServer.News(("x", 1), ("y", 5)));
            await vm.LoadNews();
            Assert.Equal("y x", string.Join(" ", vm.News.Select(n => n.CdnId)));
            Assert.Contains("includeNonDiffused=7", server.Requests.Last());
            // Clears the stored news so the items do not reach other tests.
            vm.ClearStoredNews();
        }

        [Theory]
        [InlineData("NEWS,BREAKING", "ELTATIA,EVNX,ERNO,ERNE,ERNM,YNE,ENS,EVF")]
        [InlineData("LIVE,SOCIAL,OTHER", "NE,NE_D,NEC,SNE,SNEC,LIVE1,LIVE2,LIVE3,LIVE#,EYE")]
        [InlineData("SPORT,ALL", null)]
        public async Task GetNewsExpandsTheTypesAndPages(string types, string expected)
        {
            using var server = new FakeServer();
            ContextHelper.BASE_URL = server.Url;
            server.Reply("[]");
            // Page 3 with the limit of 10 gives offset 30. NEWS,BREAKING and LIVE,SOCIAL,OTHER
            // expand to the listed codes, while SPORT,ALL send no transmissionTypes parameter.
            await new NewsWrapper().GetNews(3, null, types.Split(',').ToList());
            var q = new Url(server.Requests.Single()).QueryParams;
            Assert.Equal((expected, "10", "30"), ((string)q.FirstOrDefault("transmissionTypes"), (string)q.FirstOrDefault("limit"), (string)q.FirstOrDefault("offset")));
        }

        [Fact]
        public async Task GetNewsErrorsBecomeAppExceptions()
        {
            using var server = new FakeServer();
            ContextHelper.BASE_URL = server.Url;
            var wrapper = new NewsWrapper();
            // Each queued reply answers one call, in order. 401 throws NotAuthorizedException, 500
            // yields an empty list, and status 0 never answers, so the call ends in
            // AppTimeoutException.
            server.Reply("", 401);
            await Assert.ThrowsAsync<NotAuthorizedException>(() => wrapper.GetNews());
            server.Reply("", 500);
            Assert.Empty(await wrapper.GetNews());
            server.Reply("", 0);
            await Assert.ThrowsAsync<AppTimeoutException>(() => wrapper.GetNews(new SearchFilters()));
            server.Reply(FakeServer.News(("a", 1)));
            Assert.Equal("a", (await wrapper.GetNews()).Single().cdnId);
        }

        [Fact]
        public async Task TokenIsStoredWithoutItsSchemeAndCachedUntilReplaced()
        {
            // "Bearer abc def" is stored as "abc": the scheme and everything after the next word
            // are dropped.
            await ContextHelper.AccessToken("Bearer abc def");
            Assert.Equal("abc", await ContextHelper.AccessToken());
            await ContextHelper.AccessToken(null);
            Assert.Null(await ContextHelper.AccessToken());
            await ContextHelper.Token(new TokenDTO { token = "t1" });
            Assert.Equal("t1", await ContextHelper.AccessToken());
            // Setting a plain access token afterwards leaves the stored TokenDTO's token at "t1".
            await ContextHelper.AccessToken("t2");
            Assert.Equal("t1", (await ContextHelper.Token()).token);
            await ContextHelper.Token(null);
            Assert.Null(await ContextHelper.AccessToken());
            Assert.Null((await ContextHelper.Token()).token);
            await ContextHelper.Token(null);
        }

        [Fact]
        public async Task EachSwitchMovesToTheNextTopic()
        {
            // Starts from no topics, so four switches go All, Eltatia, Evf, None, each recorded
            // with its subscribed topics.
            FirebaseNotificationManager.UnsubscribeAll();
            var seen = new List<string>();
            for (var i = 0; i < 4; i++)
            {
                FirebaseNotificationManager.SwitchPushNotificationState();
                seen.Add(await FirebaseNotificationManager.GetCurrentTopic() + ":" + string.Join("+", CrossFirebasePushNotification.Current.SubscribedTopics));
            }
            Assert.Equal(new[] { "All:eltatia+evf", "Eltatia:eltatia", "Evf:evf", "None:" }, seen);
        }

        [Theory]
        [InlineData("ENS", "NEWS", "Green")]
        [InlineData("EVF", "BREAKING", "Red")]
        [InlineData("SPORTS", "SPORTS", "Purple")]
        [InlineData("NE_D", "LIVE", "Green")]
        [InlineData("EYE", "SOCIAL", "Orange")]
        [InlineData("eye", "", "Black")]
        public void ConvertersLabelAndColourATransmissionType(string code, string text, string colour)
        {
            // Lower-case "eye" gives empty text and Black, so codes must match in upper case.
            Assert.Equal(text, new TransmissionTypeTextConverter().Convert(code, typeof(string), null, null));
            // The expected colour is looked up by name among Color's static fields.
            Assert.Equal(typeof(Color).GetField(colour).GetValue(null), new TransmissionTypeColorConverter().Convert(code, typeof(Color), null, null));
        }

        [Fact]
        public void LoggerWritesFromItsLevelUpAndSurvivesBadFormats()
        {
            // Logger is one shared instance, so the level is put back in finally. Only log text
            // written after this test's starting length is checked.
            var logger = Logger.Instance;
            Assert.Equal(Logger.LogLevel.DEBUG, logger.Level);
            var path = Logger.CurrentLogFilePath;
            var before = File.Exists(path) ? File.ReadAllText(path).Length : 0;
            logger.Level = Logger.LogLevel.WARNING;
            try
            {
                logger.LogInfo("Rule", "info-hidden");
                logger.LogWarning("Rule", "warning {0}", 42);
                logger.LogError("Rule", "");
                logger.LogError("Rule", "format {1}", 1);
            }
            finally
            {
                logger.Level = Logger.LogLevel.DEBUG;
            }
            var log = File.ReadAllText(path).Substring(before);
            // Only the WARNING line is written as a Rule line. The info line is below the level,
            // and the empty error and the "{1}" format with one argument add no such line, though
            // "Logger.LogMessage" still shows up in the log.
            Assert.Contains("| LogLevel : WARNING\t| Class : Rule\t| warning 42 \r\n", log);
            Assert.Single(Regex.Matches(log, "Class : Rule"));
            Assert.Contains("Logger.LogMessage", log);
        }

        [Fact]
        public async Task ThumbnailConverterGivesTheThumbnailAddress()
        {
            ContextHelper.BASE_URL = "http://127.0.0.1:9/m/";
            // Convert returns the Task<string> as an object, so it is cast before being awaited.
            // The address is BASE_URL + "thumbnail/c1/0".
            var url = await (Task<string>)new ThumbnailConverter().Convert("c1", typeof(ImageSource), null, null);
            Assert.Equal("http://127.0.0.1:9/m/thumbnail/c1/0", url);
        }
    }
}
