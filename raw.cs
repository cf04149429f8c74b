using System; using System.Net; using System.IO; using System.Text;
class P { static void Main() {
  var r = WebRequest.Create("http://localhost.:18721/admingui/api/config/cloudsync?x=1");
  r.Proxy = new WebProxy("127.0.0.1", 18721); r.Method = "POST"; r.ContentType = "text/xml; charset=UTF-8"; r.Timeout = 6000;
  var b = Encoding.UTF8.GetBytes("<obj/>"); r.ContentLength = b.Length; var st = r.GetRequestStream(); st.Write(b, 0, b.Length); st.Close();
  try { r.GetResponse(); } catch (Exception e) { Console.WriteLine(e.Message); }
}}
