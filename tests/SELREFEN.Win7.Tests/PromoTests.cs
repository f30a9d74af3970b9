using System.IO;
using System.Linq;
using System.Xml.Serialization;
using SELREFEN.Win7.Models.Promos;
using SELREFEN.Win7.Models.Settings;
using Xunit;

namespace SELREFEN.Win7.Tests
{
    /// <summary>
    /// The promo bar's schedule as the server settings carry it (read as SettingsProvider reads it).
    /// </summary>
    public class PromoTests
    {
        [Fact]
        public void EachScheduledPromoArrivesAsTheTypeItsTemplateIsChosenBy()
        {
            var xml = "<ServerSettings xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><PromoList>" +
                      "<EnablePromos>true</EnablePromos><BreakingNews><Expiration>2040-01-01T00:00:00</Expiration>" +
                      "<Title>Storm</Title></BreakingNews><MaxDisplayCount>5</MaxDisplayCount><Promos>" +
                      "<AbstractPromo xsi:type=\"MapPromo\"><Title>Radar</Title></AbstractPromo>" +
                      "<AbstractPromo xsi:type=\"VideoPromo\"><AutoPlay>true</AutoPlay></AbstractPromo>" +
                      "<AbstractPromo xsi:type=\"ExternalLinkPromo\" />" +
                      "<AbstractPromo xsi:type=\"VideoRotatorPromo\"><RotateSeconds>8</RotateSeconds></AbstractPromo>" +
                      "<AbstractPromo xsi:type=\"InternalLinkPromo\"><TabToOpen>Map</TabToOpen></AbstractPromo>" +
                      "</Promos></PromoList></ServerSettings>";

            var promos = ((ServerSettings)new XmlSerializer(typeof(ServerSettings)).Deserialize(new StringReader(xml))).PromoList;

            Assert.Equal("Storm", promos.BreakingNews.Title);
            Assert.Equal(5, promos.MaxDisplayCount);
            Assert.Equal(new[] { typeof(MapPromo), typeof(VideoPromo), typeof(ExternalLinkPromo), typeof(VideoRotatorPromo), typeof(InternalLinkPromo) },
                promos.Promos.Select(p => p.GetType()));
            Assert.Equal(8, ((VideoRotatorPromo)promos.Promos[3]).RotateSeconds);
            Assert.Equal(InternalLinks.Map, ((InternalLinkPromo)promos.Promos[4]).TabToOpen);
        }
    }
}
