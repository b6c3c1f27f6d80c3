using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DalreVia;
using SCADATools;
using Xunit;

namespace Charts.Tests
{
	/// <summary>
	/// The one application object of the test process: a CSCADAApp with its memory map loaded from
	/// the shipped MemoryMap.dat, the shipped English language, a main window shown, and
	/// GeneralConfigDir in a fresh temporary folder.
	/// </summary>
	public class ChartsFixture : IDisposable
	{
		public readonly CSCADAApp App;
		public readonly string ConfigDir;
		/// <summary>The shipped data (Language/, MemoryMap.dat) the build copies into run/.</summary>
		public static readonly string DataDir = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../MDIArhitech/data"));

		public ChartsFixture()
		{
			Environment.CurrentDirectory = AppContext.BaseDirectory;
			CLanguageSupport.LoadFromFile(Path.Combine(DataDir, "Language/English/Language.txt"));
			App = new CSCADAApp();
			App.InitInstance();
			ConfigDir = Path.Combine(Path.GetTempPath(), "charts-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(ConfigDir);
			App.DirectoryManager.Add("GeneralConfigDir", ConfigDir);
			Assert.True(App.MemoryMap.Load(Path.Combine(DataDir, "MemoryMap.dat")));
			App.MainWnd = new CSCADAMainFrame();
			App.MainWnd.Show();
			Application.DoEvents();
		}

		/// <summary>One tick of the application's 500 ms alarm timer.</summary>
		public void AlarmTick()
		{
			typeof(CSCADAApp).GetMethod("AlarmTick", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(App, new object[] { null, EventArgs.Empty });
		}

		/// <summary>Opens a view the way the External view menu does (CMyApp.OnViewClick).</summary>
		public CChildFrame Open(CMDIViewAttribute va)
		{
			App.DocManager.AddViewAttribute(va);
			CChildFrame f = App.DocManager.CreateChildFrame(App.DocManager.ActiveDocument, va, true);
			Application.DoEvents();
			return f;
		}

		/// <summary>Writes (time, value) pairs into a section as a driver does.</summary>
		public void Write(string section, params ulong[] words)
		{
			byte[] b = new byte[App.MemoryMap.SectionSize(App.MemoryMap.GetSectionIndex(section))];
			for (int i = 0; i < words.Length; i++)
				BitConverter.GetBytes(words[i]).CopyTo(b, i * 8);
			App.MemoryMap.FillMemMapByArrayFromSection(section, b, b.Length);
		}

		public void Dispose()
		{
			try { Directory.Delete(ConfigDir, true); } catch { }
		}
	}

	[CollectionDefinition("App")]
	public class AppCollection : ICollectionFixture<ChartsFixture> { }
}
