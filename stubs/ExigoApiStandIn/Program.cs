// Stand-in for the commission platform's SOAP web service, which cannot be had here. It answers
// GetCustomReport (report 20) and GetRealTimeCommissions from a data file that a person writes
// (sample.xml shows the format) and accepts the login header whatever it holds.
// Run: mono ExigoApiStandIn.exe <data file> [url]; the url defaults to the one in src/App.config.
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using CommissionReview.com.exigo.api;

namespace ExigoApiStandIn
{
    internal static class Program
    {
        private static readonly DataSet data = new DataSet();

        private static void Main(string[] args)
        {
            data.ReadXml(args[0]);
            Uri url = new Uri(args.Length > 1 ? args[1] : new ExigoApi().Url);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url.GetLeftPart(UriPartial.Authority) + "/");
            listener.Start();
            Console.WriteLine("Listening on " + url);
            while (true)
            {
                Answer(listener.GetContext());
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            string body;
            try
            {
                XmlDocument envelope = new XmlDocument();
                envelope.Load(context.Request.InputStream);
                XmlElement request = envelope.GetElementsByTagName("Body", "http://schemas.xmlsoap.org/soap/envelope/")[0].ChildNodes.OfType<XmlElement>().First();
                switch (request.LocalName)
                {
                    case "GetCustomReportRequest":
                        body = Serialize(GetCustomReport(Deserialize<GetCustomReportRequest>(request)), "GetCustomReportResult");
                        break;
                    case "GetRealTimeCommissionsRequest":
                        body = Serialize(GetRealTimeCommissions(Deserialize<GetRealTimeCommissionsRequest>(request)), "GetRealTimeCommissionsResult");
                        break;
                    default:
                        throw new NotSupportedException("Unknown operation " + request.LocalName);
                }
            }
            catch (Exception e)
            {
                context.Response.StatusCode = 500;
                body = "<soap:Fault><faultcode>soap:Server</faultcode><faultstring>" + SecurityElement.Escape(e.Message) + "</faultstring></soap:Fault>";
            }
            byte[] answer = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" + body + "</soap:Body></soap:Envelope>");
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        }

        private static T Deserialize<T>(XmlElement element)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T), new XmlRootAttribute(element.LocalName) { Namespace = ExigoApi.Namespace });
            return (T)serializer.Deserialize(new XmlNodeReader(element));
        }

        private static string Serialize(object value, string element)
        {
            XmlSerializer serializer = new XmlSerializer(value.GetType(), new XmlRootAttribute(element) { Namespace = ExigoApi.Namespace });
            StringWriter text = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                serializer.Serialize(writer, value);
            }
            return text.ToString();
        }

        // Report 20: the payouts of the run RUNID in the currency CURRENCY.
        private static GetCustomReportResponse GetCustomReport(GetCustomReportRequest request)
        {
            if (request.ReportID != 20)
            {
                throw new ArgumentException("Report " + request.ReportID + " does not exist");
            }
            string runID = request.Parameters.First(p => p.ParameterName == "RUNID").Value;
            string currency = request.Parameters.First(p => p.ParameterName == "CURRENCY").Value;
            DataTable report = new DataTable("Report");
            report.Columns.Add("ID");
            report.Columns.Add("CustType");
            report.Columns.Add("Total", typeof(decimal));
            foreach (DataRow payout in data.Tables["Payout"].Rows)
            {
                if (payout["RunID"].ToString() == runID && string.Equals(payout["Currency"].ToString(), currency, StringComparison.OrdinalIgnoreCase))
                {
                    report.Rows.Add(payout["ID"], payout["CustType"], payout["Total"]);
                }
            }
            DataSet reportData = new DataSet();
            reportData.Tables.Add(report);
            return new GetCustomReportResponse { ReportData = reportData };
        }

        // One commission per period in which the customer has bonuses.
        private static GetRealTimeCommissionsResponse GetRealTimeCommissions(GetRealTimeCommissionsRequest request)
        {
            CommissionResponse[] commissions = data.Tables["Bonus"].Rows.Cast<DataRow>()
                .Where(bonus => bonus["CustomerID"].ToString() == request.CustomerID.ToString())
                .GroupBy(bonus => bonus["PeriodType"] + "/" + bonus["PeriodID"])
                .Select(period => new CommissionResponse
                {
                    CustomerID = request.CustomerID,
                    PeriodType = Convert.ToInt32(period.First()["PeriodType"]),
                    PeriodID = Convert.ToInt32(period.First()["PeriodID"]),
                    PeriodDescription = period.First()["PeriodDescription"].ToString(),
                    CurrencyCode = period.First()["CurrencyCode"].ToString(),
                    CommissionTotal = period.Sum(bonus => Amount(bonus)),
                    Bonuses = period.Select(bonus => new CommissionBonusResponse
                    {
                        Description = bonus["Description"].ToString(),
                        Amount = Amount(bonus),
                        BonusID = Convert.ToInt32(bonus["BonusID"]),
                    }).ToArray(),
                }).ToArray();
            return new GetRealTimeCommissionsResponse { Commissions = commissions };
        }

        private static decimal Amount(DataRow bonus)
        {
            return Convert.ToDecimal(bonus["Amount"], CultureInfo.InvariantCulture);
        }
    }
}
