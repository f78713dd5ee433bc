/*
 * Checks which language SupportLanguage picks for the host's system language. It also checks that
 * TxtReader returns the same rows from the persistent data folder, from bundled resources and from
 * a zip archive named gametext, and how a missing file is reported. RowsComeFromEachSource writes
 * the persistent copy and the archive itself before reading.
 */
using System;
using System.IO;
using System.IO.Compression;
using UnityEngine;
using Xunit;

// J13 SupportLanguage from the shipped asset, J14 TxtReader's three sources.
public class ResourceTests
{
	static readonly string[] Rows = { "first", "second", "third" };

	[Fact]
	public void LanguageFollowsTheSystemLanguage()
	{
		// Host sets the device's language to zh_CN.
		Assert.Equal("zh-Hans", SupportLanguage.CurrentLanguage);
		Assert.Equal("Chs/", SupportLanguage.CurrentPath);
		Assert.Equal(1, SupportLanguage.Instance.SupportCheck("zh-Hant"));
		Assert.Equal(0, SupportLanguage.Instance.SupportCheck("fr"));
	}

	[Fact]
	public void RowsComeFromEachSource()
	{
		string folder = Path.Combine(Application.persistentDataPath, "Text");
		Directory.CreateDirectory(folder);
		File.Copy(Path.Combine(AppContext.BaseDirectory, "Resources", "Text", "rows.txt"), Path.Combine(folder, "rows.txt"), true);
		// The entry keeps the Text/ prefix so it matches the folder passed to Read for the
		// assetbundle source.
		using (ZipArchive zip = ZipFile.Open(Path.Combine(Application.persistentDataPath, "gametext"), ZipArchiveMode.Create))
			zip.CreateEntryFromFile(Path.Combine(AppContext.BaseDirectory, "Resources", "Text", "rows.txt"), "Text/rows.txt");

		Assert.Equal(Rows, TxtReader.Read("Text/", "rows", TxtReader.ReaderType.outResource));
		Assert.Equal(Rows, TxtReader.Read("Text/", "rows", TxtReader.ReaderType.inResource));
		Assert.Equal(Rows, TxtReader.Read("Text/", "rows", TxtReader.ReaderType.assetbundle));
		// An empty separator gives the whole file as one element with its newlines kept. With "s"
		// the text splits at every s, so "first\nsecond\nthird" becomes fir, t\n and econd\nthird.
		Assert.Equal(new[] { "first\nsecond\nthird" }, TxtReader.Read("Text/", "rows", string.Empty, TxtReader.ReaderType.inResource));
		Assert.Equal(new[] { "fir", "t\n", "econd\nthird" }, TxtReader.Read("Text/", "rows", "s", TxtReader.ReaderType.outResource));
	}

	[Fact]
	public void AMissingFileGivesNullAndALog()
	{
		string log = Host.Log(delegate
		{
			Assert.Null(TxtReader.Read("Text/", "none", TxtReader.ReaderType.outResource));
			Assert.Null(TxtReader.Read("Text/", "none", TxtReader.ReaderType.inResource));
		});
		// Both sources log when the file is absent, and the null result alone does not tell them
		// apart.
		Assert.Contains("file not exists", log);
		Assert.Contains("file path not found - Text/none", log);
	}
}
