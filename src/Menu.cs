using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Asteroids
{
	/// <summary>
	/// The menu window that starts the game.
	/// </summary>
	public class Menu : System.Windows.Forms.Form
	{
		/// <summary>
		/// True, the user pressed Start.
		/// </summary>
		public bool StartGame = false;
		/// <summary>
		/// The menu picture.
		/// </summary>
		private PictureBox picture;
		/// <summary>
		/// Starts the game.
		/// </summary>
		private Button startButton;

		public Menu() {
			InitializeComponent();
		}

		/// <summary>
		/// Initialize the components of the menu.
		/// </summary>
		private void InitializeComponent() {
			picture = new PictureBox();
			startButton = new Button();
			//
			// picture
			//
			picture.Location = new Point(0, 0);
			picture.Size = new Size(400, 300);
			picture.Image = LoadPicture(@"..\..\menu.png");
			//
			// startButton
			//
			startButton.Location = new Point(160, 310);
			startButton.Size = new Size(80, 25);
			startButton.Text = "Start";
			startButton.Click += new EventHandler(OnStartClick);
			//
			// Menu
			//
			this.ClientSize = new Size(400, 345);
			this.Controls.Add(picture);
			this.Controls.Add(startButton);
			this.Text = "Asteroids";
		}

		/// <summary>
		/// Shows the mission complete picture in place of the title picture.
		/// </summary>
		public void ChangePic() {
			picture.Image = LoadPicture(@"..\..\complete.png");
		}

		/// <summary>
		/// Reads a picture through a stream, so the path is found as the game's files are.
		/// </summary>
		private static Image LoadPicture(string file) {
			return Image.FromStream(new MemoryStream(File.ReadAllBytes(file)));
		}

		private void OnStartClick(object sender, EventArgs e) {
			StartGame = true;
			Close();
		}
	}
}
