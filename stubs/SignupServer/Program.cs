// Stand-in for the competition's signup server (signup.gamestudio.example:8080), which can't be had: Menu.EnterDraw's
// entries are appended to signups.csv in the game's data folder. The game reaches it through HTTP_PROXY.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Web;

public static class Program
{
    public static void Main(string[] args)
    {
        string port = args.Length > 0 ? args[0] : "8080";
        string data = Environment.GetEnvironmentVariable("HOUSEGAME_DATA");
        if (string.IsNullOrEmpty(data)) data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".housegame");
        Directory.CreateDirectory(data);
        string file = Path.Combine(data, "signups.csv");

        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://*:" + port + "/");
        listener.Start();
        Console.WriteLine("Signup server listening on port " + port + ", entries go to " + file);
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            HttpListenerResponse response = context.Response;
            if (context.Request.HttpMethod != "POST" || context.Request.Url.AbsolutePath != "/signup")
            {
                response.StatusCode = 404;
            }
            else
            {
                NameValueCollection form;
                using (StreamReader reader = new StreamReader(context.Request.InputStream))
                {
                    form = HttpUtility.ParseQueryString(reader.ReadToEnd());
                }
                if (string.IsNullOrEmpty(form["email"]))
                {
                    response.StatusCode = 400;
                }
                else
                {
                    string entry = form["email"] + "," + form["flybuys"] + "," + form["phonenumber"];
                    File.AppendAllText(file, entry + Environment.NewLine);
                    Console.WriteLine("Entry: " + entry);
                }
            }
            response.Close();
        }
    }
}
