// Stand-in for the NativeShare plug-in (yasirkula, global NativeShare): there is no share sheet here. Share()
// records what would be shared (subject, text, files) in NativeShare.Shared for tests to read.
using System.Collections.Generic;

public class NativeShare
{
    public sealed class Record
    {
        public string Subject { get; internal set; }
        public string Text { get; internal set; }
        public List<string> Files { get; } = new List<string>();
    }

    public static readonly List<Record> Shared = new List<Record>();

    private string subject;
    private string text;
    private readonly List<string> files = new List<string>();

    public NativeShare() { }

    public NativeShare AddFile(string filePath, string mime = null)
    {
        if (!string.IsNullOrEmpty(filePath)) files.Add(filePath);
        return this;
    }

    public NativeShare SetSubject(string subject) { this.subject = subject; return this; }

    public NativeShare SetText(string text) { this.text = text; return this; }

    public void Share()
    {
        var record = new Record { Subject = subject, Text = text };
        record.Files.AddRange(files);
        Shared.Add(record);
    }
}
