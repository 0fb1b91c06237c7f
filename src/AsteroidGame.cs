using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using Microsoft.DirectX;
using Microsoft.DirectX.AudioVideoPlayback;
using Microsoft.DirectX.Direct3D;

namespace Asteroids
{
    /// <summary>
    /// The main game class. This class has the main entry for the game.
    /// </summary>
    public class AsteroidGame : System.Windows.Forms.Form
    {
        //constants for the game window border. 
        public const float Left = 5;
        public const float Right = -3.8f;
        public const float Top = 5;
        public const float Bottom = -5;
        private const float SpaceSize = 100;
        
        private const float MaximumSpaceSpeed = 250f;
        private float spaceSpeedIncrement = 0.5f;

        private const float ObstacleHeight = -1.5f;
        /// <summary>
        /// width of the screen.
        /// </summary>
        public const int ScreenWidth = 800;
        /// <summary>
        /// height of the screen.
        /// </summary>
        public const int ScreenHeight = 600;
        /// <summary>
        /// Battle Obstacles.
        /// </summary>
        private Obstacles obstacles;
        /// <summary>
        /// Cannons used to destroy obstacles.
        /// </summary>
        private Cannons cannons;
        /// <summary>
        /// Background music of the game
        /// </summary>
        private Audio backgroundMusic;
        /// <summary>
        /// Number of objects destroyed in the current level.
        /// </summary>
        private int objectsDestroyed;
        /// <summary>
        /// Container
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Our device! Who would have thought this could be so complex!
        /// </summary>
        private Device device = null;
        /// <summary>
        /// The star mesh used to draw stars.
        /// </summary>
        private Mesh starMesh = null;
        /// <summary>
        /// The star materials.
        /// </summary>
        private Material[] starMaterials = null;
        /// <summary>
        /// The star textures.
        /// </summary>
        private Texture[] starTextures = null;
        /// <summary>
        /// Current star space depth.
        /// </summary>
        private float spaceDepth0 = 0.0f;
        /// <summary>
        /// Next of star space depth.
        /// </summary>
        private float spaceDepth1 = -SpaceSize;
        /// <summary>
        /// Current star space speed.
        /// </summary>
        private float spaceSpeed = 30;
        /// <summary>
        /// Time elapsed since last draw.
        /// </summary>
        private float elapsedTime = 0;
		/// <summary>
		/// The Ship;
		/// </summary>
		private Ship ship = null;
		/// <summary>
		/// True, user can control ship.
		/// </summary>
		private bool UserHasControl = false;
		/// <summary>
		/// True, user crashed ship.
		/// </summary>
		private bool hasCrashed = false;
		/// <summary>
		/// True, user has completed level.
		/// </summary>
		private bool hasCompletedLevel = false;
		/// <summary>
		/// True, game is over or hasn't started.
		/// </summary>
		private bool isGameOver = true;
		/// <summary>
		/// True, user has completed game.
		/// </summary>
		private bool hasCompletedGame = false;
		/// <summary>
		/// Tick, the time game was over.
		/// </summary>
		private int gameOverTick = 0;
		/// <summary>
		/// Score of player.
		/// </summary>
		private int score = 0;
		/// <summary>
		/// Number of lives of player.
		/// </summary>
		private int lives = 8;
		/// <summary>
		/// True, game has started.
		/// </summary>
		private bool hasGameStarted = false;
		/// <summary>
		/// Font used to text score.
		/// </summary>
		private Microsoft.DirectX.Direct3D.Font scoreFont = null;
		/// <summary>
		/// Font used to text game over.
		/// </summary>
		private Microsoft.DirectX.Direct3D.Font gameFont = null;
		/// <summary>
		/// Font used to text mission.
		/// </summary>
		private Microsoft.DirectX.Direct3D.Font missionFont = null;
		/// <summary>
		/// Font used to text life.
		/// </summary>
		private Microsoft.DirectX.Direct3D.Font lifeFont = null;
		/// <summary>
		/// Font used to text level.
		/// </summary>
		private Microsoft.DirectX.Direct3D.Font levelFont = null;
		/// <summary>
		/// The sound device.
		/// </summary>
		private Microsoft.DirectX.DirectSound.Device soundDevice = null;
		/// <summary>
		/// True, player cannot shoot until the fire key is released.
		/// </summary>
		private bool hasFired = false;
		/// <summary>
		/// Obstacle mesh 1.
		/// </summary>
		private Mesh obstacleMesh1 = null;
		/// <summary>
		/// Obstacle 1 materials.
		/// </summary>
		private Material[] obstacleMaterials1 = null;
		/// <summary>
		/// Obstacle 1 textures.
		/// </summary>
		private Texture[] obstacleTextures1 = null;
		/// <summary>
		/// Obstacle mesh 2.
		/// </summary>
		private Mesh obstacleMesh2 = null;
		/// <summary>
		/// Obstacle 2 materials.
		/// </summary>
		private Material[] obstacleMaterials2 = null;
		/// <summary>
		/// Obstacle 2 textures.
		/// </summary>
		private Texture[] obstacleTextures2 = null;
		/// <summary>
		/// Obstacle mesh 3.
		/// </summary>
		private Mesh obstacleMesh3 = null;
		/// <summary>
		/// Obstacle 3 materials.
		/// </summary>
		private Material[] obstacleMaterials3 = null;
		/// <summary>
		/// Obstacle 3 textures.
		/// </summary>
		private Texture[] obstacleTextures3 = null;
		/// <summary>
		/// Obstacle mesh 4.
		/// </summary>
		private Mesh obstacleMesh4 = null;
		/// <summary>
		/// Obstacle 4 materials.
		/// </summary>
		private Material[] obstacleMaterials4 = null;
		/// <summary>
		/// Obstacle 4 textures.
		/// </summary>
		private Texture[] obstacleTextures4 = null;
		/// <summary>
		/// Obstacle mesh 5.
		/// </summary>
		private Mesh obstacleMesh5 = null;
		/// <summary>
		/// Obstacle 5 materials.
		/// </summary>
		private Material[] obstacleMaterials5 = null;
		/// <summary>
		/// Obstacle 5 textures.
		/// </summary>
		private Texture[] obstacleTextures5 = null;
		/// <summary>
		/// Current game level.
		/// </summary>
		private int level = 1;
		/// <summary>
		/// Goal of current level.
		/// </summary>
		private int objective = 75;


        // Here is the constructor of this class.
        public AsteroidGame() {
            InitializeComponent();
            // With AllPaintingInWmPaint and Opaque, Windows does not erase the background, so the
            // Direct3D frame is the only thing painted.
            this.SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint | System.Windows.Forms.ControlStyles.Opaque, true);
        }

        /// <summary>
        /// Override the dispose of Form.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initialize the components of this game.
		/// </summary>
		private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            //
            // AsteroidGame
            //
			this.Size = new Size(300, 300);
			this.Text = "Form1";
        }

        /// <summary>
        /// This is main entry point for the game.
        /// </summary>
        static void Main() {
			// The game form is built only after the menu's message loop ends and the menu reports
			// StartGame. A menu closed without Start ends the program.
			Menu m = new Menu();
            Application.Run(m);
			if(!m.StartGame)
				return;
			do
			{
			}while(!m.StartGame);
			m.Dispose();
			using (AsteroidGame asteroidGame = new AsteroidGame()) {
				asteroidGame.Show();
				// Sound is set up before graphics because InitializeGraphics ends in
				// LoadDefaultGameOptions, which uses backgroundMusic. Show comes first so the
				// window exists for the device and the sound cooperative level.
				asteroidGame.InitializeSound();
				asteroidGame.InitializeGraphics();
				Application.Run(asteroidGame);
			}
        }
        /// <summary>
        /// Initialize sound.
        /// </summary>
        public void InitializeSound() {
            soundDevice = new Microsoft.DirectX.DirectSound.Device();
            soundDevice.SetCooperativeLevel(this, Microsoft.DirectX.DirectSound.CooperativeLevel.Normal);
            // The first track is opened without playing. LoadDefaultGameOptions chooses what
            // actually plays.
            backgroundMusic = new Audio("..\\..\\oldvenus.mp3", false);
        }
        /// <summary>
        /// Initialize graphics.
        /// </summary>
        private void InitializeGraphics() {

			PresentParameters presentParams = new PresentParameters();
			presentParams.SwapEffect = SwapEffect.Discard;
			presentParams.AutoDepthStencilFormat = DepthFormat.D16;
			presentParams.EnableAutoDepthStencil = true;
			int adapterOrdinal = Manager.Adapters.Default.Adapter;
			CreateFlags flags = CreateFlags.SoftwareVertexProcessing;
			Caps caps = Manager.GetDeviceCaps(adapterOrdinal, DeviceType.Hardware);
			if (caps.DeviceCaps.SupportsHardwareTransformAndLight) 
				flags = CreateFlags.HardwareVertexProcessing;
			if (caps.DeviceCaps.SupportsPureDevice)
				flags |= CreateFlags.PureDevice;
			// If the hardware device accepts the current desktop format, the game runs full screen
			// at 800x600. Otherwise it runs in a window.
			Format format = Manager.Adapters[0].CurrentDisplayMode.Format;
			if (Manager.CheckDeviceType(0, DeviceType.Hardware, format, format, false))
			{
				presentParams.Windowed = false;
				presentParams.BackBufferFormat = format;
				presentParams.BackBufferWidth = ScreenWidth;
				presentParams.BackBufferHeight = ScreenHeight;
			}
			else 
				presentParams.Windowed = true;
			device = new Device(adapterOrdinal, DeviceType.Hardware, this, 
				flags, presentParams);
			device.DeviceReset += new EventHandler(this.OnDeviceReset);
			// Calling the handler once by hand sets up the first device state. Each later reset
			// also creates a new Ship and new, empty obstacle and cannon collections.
			OnDeviceReset(device, null);
			scoreFont = new Microsoft.DirectX.Direct3D.Font(device, new System.Drawing.Font("Arial", 
				12, FontStyle.Bold));
			gameFont = new Microsoft.DirectX.Direct3D.Font(device, new System.Drawing.Font("Arial", 36,
				FontStyle.Italic | FontStyle.Bold));
			lifeFont = new Microsoft.DirectX.Direct3D.Font(device, new System.Drawing.Font("Arial", 
				12, FontStyle.Bold));		
			missionFont = new Microsoft.DirectX.Direct3D.Font(device, new System.Drawing.Font("Arial", 
				12, FontStyle.Bold));
			levelFont = new Microsoft.DirectX.Direct3D.Font(device, new System.Drawing.Font("Arial",
				12, FontStyle.Bold));
			// This must come after OnDeviceReset, because it uses ship, obstacles and cannons,
			// which OnDeviceReset creates.
			LoadDefaultGameOptions();
		}

        /// <summary>
        /// Resets the Graphics Device.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDeviceReset(object sender, EventArgs e) {
			device.RenderState.CullMode = Cull.None;
			// The aspect ratio comes from the form's own width and height.
			device.Transform.Projection = Matrix.PerspectiveFovLH((float)Math.PI/4, 
				(float)Width/Height, 1.0f , 1000.0f);
			device.Transform.View = Matrix.LookAtLH(new Vector3(0.0f, 1.5f, 17.0f),
				new Vector3(), new Vector3(0.0f,1.0f,0.0f));
			// If supported set lights.
			if(device.DeviceCaps.VertexProcessingCaps.SupportsDirectionalLights){
				// The two opposed directional lights need at least two active lights. Otherwise a
				// white ambient light is used instead.
				if(device.DeviceCaps.MaxActiveLights > 1){
					device.Lights[0].Type = LightType.Directional;
					device.Lights[0].Diffuse = Color.White;
					device.Lights[0].Direction = new Vector3(1.0f,-1.0f,-1.0f);
					device.Lights[0].Update();
					device.Lights[0].Enabled = true;

					device.Lights[1].Type = LightType.Directional;
					device.Lights[1].Diffuse = Color.White;
					device.Lights[1].Direction = new Vector3(-1.0f,1.0f,-1.0f);
					device.Lights[1].Update();
					device.Lights[1].Enabled = true;
				}
				else
					device.RenderState.Ambient = Color.White;
			}
			else
				device.RenderState.Ambient = Color.White;
			starMesh = LoadMesh(device, @"..\..\Stars.x", 
				ref starMaterials, ref starTextures);

			ship = new Ship(device);
			if(device.DeviceCaps.TextureFilterCaps.SupportsMinifyAnisotropic)
				device.SamplerState[0].MinFilter = TextureFilter.Anisotropic;
			else if(device.DeviceCaps.TextureFilterCaps.SupportsMinifyLinear)
				device.SamplerState[0].MinFilter = TextureFilter.Linear;
			if(device.DeviceCaps.TextureFilterCaps.SupportsMagnifyAnisotropic)
				device.SamplerState[0].MagFilter = TextureFilter.Anisotropic;
			else if(device.DeviceCaps.TextureFilterCaps.SupportsMagnifyLinear)
				device.SamplerState[0].MagFilter = TextureFilter.Linear;
			
			obstacles = new Obstacles();
			cannons = new Cannons();
		}
		/// <summary>
		/// Load the Default game options. (Needed if user dies or game just started)
		/// </summary>
		private void LoadDefaultGameOptions(){
			// A track is only chosen when none is playing, so restarting a game does not cut off
			// the current music. The branches test 1 to 5, so the upper bound of Next is treated
			// as exclusive.
			if(!backgroundMusic.Playing){
				int rand = Utility.Rnd.Next(1,6);
				if(rand == 1)
					backgroundMusic.Open("..\\..\\oldvenus.mp3", true);
				if(rand == 2)
					backgroundMusic.Open("..\\..\\oldangel.mp3", true);
				if(rand == 3)
					backgroundMusic.Open("..\\..\\flyer.mp3", true);
				if(rand == 4)
					backgroundMusic.Open("..\\..\\bodybag.mp3", true);
				if(rand == 5)
					backgroundMusic.Open("..\\..\\leader.mp3", true);
			}

			obstacleMesh1 = LoadMesh(device, @"..\..\asteroid1.x", 
				ref obstacleMaterials1, ref obstacleTextures1);
			obstacleMesh2 = LoadMesh(device, @"..\..\asteroid2.x", 
				ref obstacleMaterials2, ref obstacleTextures2);
			obstacleMesh3 = LoadMesh(device, @"..\..\asteroid3.x", 
				ref obstacleMaterials3, ref obstacleTextures3);
			obstacleMesh4 = LoadMesh(device, @"..\..\Meteor2.x", 
				ref obstacleMaterials4, ref obstacleTextures4);
			obstacleMesh5 = LoadMesh(device, @"..\..\Saucer.x", 
				ref obstacleMaterials5, ref obstacleTextures5);
			spaceDepth0 = 0;
			spaceDepth1 = -SpaceSize;
			spaceSpeed = 30;
			spaceSpeedIncrement = 0.5f;
			ship.LocationX = 0.5f;
			ship.LocationY = 0f;
			ship.Speed = 10f;
			ship.IsMovingLeft = false;
			ship.IsMovingRight = false;
			ship.IsMovingDown = false;
			ship.IsMovingUp = false;
			score = 0;
			lives = 9;
			objective = 75;
			objectsDestroyed = 0;
			level = 1;
			foreach(Obstacle o in obstacles)
				o.Dispose();
			foreach(Cannon c in cannons)
				c.Dispose();
			obstacles.Clear();
			cannons.Clear();
			Utility.Timer(DirectXTimer.Start);
		}
		/// <summary>
		/// Load level iff user completed a level/crashed.
		/// </summary>
		private void LoadLevel(){
			// objectsDestroyed is not reset here, so after a crash the count toward the objective
			// is kept. Level 1 has no branch below, so its objective and increment stay
			// as LoadDefaultGameOptions left them.
			spaceDepth0 = 0;
			spaceDepth1 = -SpaceSize;
			// Levels restart at a scroll speed of 50, while a new game starts at 30.
			spaceSpeed = 50;
			ship.LocationX = 0.5f;
			ship.LocationY = 0f;
			ship.Speed = 10f;
			ship.IsMovingLeft = false;
			ship.IsMovingRight = false;
			ship.IsMovingDown = false;
			ship.IsMovingUp = false;
			// Level 2 progression of game.
			if(level == 2){
				objective = 100;
				spaceSpeedIncrement = 1.0f;
			}
			// Level 3 progression of game.
			if(level == 3){
				objective = 125;
				spaceSpeedIncrement = 2.0f;
			}
			// Level 4 progression of game.
			if(level == 4){
				objective = 135;
				spaceSpeedIncrement = 3.0f;
			}
			// Level 5 progression of game.
			if(level == 5){
				objective = 150;
				spaceSpeedIncrement = 4.0f;
			}

			foreach(Obstacle o in obstacles)
				o.Dispose();
			foreach(Cannon c in cannons)
				c.Dispose();
			obstacles.Clear();
			cannons.Clear();
			Utility.Timer(DirectXTimer.Start);
		}

        /// <summary>
        /// Draws the stars.
        /// </summary>
        /// <param name="x">movement in x.</param>
        /// <param name="y">movement in y.</param>
        /// <param name="z">movement in z.</param>
        private void DrawStars(float x, float y, float z) {
			device.Transform.World = Matrix.Translation(x, y, z);
			// Each material belongs to one mesh subset, so the material index is also the subset
			// index.
			for( int i=0; i < starMaterials.Length; ++i ) {
				device.Material = starMaterials[i];
				device.SetTexture( 0, starTextures[i] );
				starMesh.DrawSubset(i);
			}
		}
        /// <summary>
        /// Main render loop.
        /// </summary>
        /// <param name="e">paint.</param>
        protected override void OnPaint(
            System.Windows.Forms.PaintEventArgs e) {
            OnFrameUpdate();
			// Set our device to black.
            device.Clear(ClearFlags.Target | ClearFlags.ZBuffer,
                Color.Black, 1.0f, 0);
            device.BeginScene();
			// Both star fields share one mesh and are drawn 50 units in front of their depths.
			DrawStars(0, -7.0f, spaceDepth0 - 50);
			DrawStars(0, -7.0f, spaceDepth1 - 50);

			ship.Draw(device);

			foreach(Obstacle o in obstacles)
					o.Draw(device);
			foreach(Cannon c in cannons)
					c.Draw(device);

			if(hasGameStarted){
				scoreFont.DrawText(null, string.Format("Current score: {0}", 
					score), new Rectangle(5, 5, 0, 0), DrawTextFormat.NoClip, Color.Yellow);
				lifeFont.DrawText(null, string.Format("Lives X {0}", 
					lives), new Rectangle(5, 20, 0, 0), DrawTextFormat.NoClip, Color.Turquoise);
				missionFont.DrawText(null,string.Format("Objects Destroyed {0} / {1}",
					objectsDestroyed, objective), new Rectangle(5, 35, 0, 0), DrawTextFormat.NoClip, 
					Color.Turquoise);
				levelFont.DrawText(null,string.Format("Level {0}",level), new Rectangle(5,
					50, 0,0), DrawTextFormat.NoClip, Color.Turquoise);
				
			}


			// Game is Over.
			if(isGameOver){
				if(hasGameStarted)
				{
					UserHasControl = false;
					gameFont.DrawText(null, "You've failed. The game is over.", 
						new Rectangle(25, 75, 0,0), DrawTextFormat.NoClip, Color.Red);
				}
				// Key input is accepted only one second after the end-of-game, crash or
				// level-complete moment recorded in gameOverTick.
				if(Environment.TickCount - gameOverTick >= 1000){
					gameFont.DrawText(null, "Press any key to start.", 
						new Rectangle(25, 130, 0,0), DrawTextFormat.NoClip, Color.WhiteSmoke);
					// User has control to press any key to restart.
					UserHasControl = true;
				}
			}
			// User crashed.
			if(hasCrashed && !isGameOver){
				if(hasGameStarted){
					UserHasControl = false;
					gameFont.DrawText(null, "You've Crashed.", 
						new Rectangle(25, 75, 0,0), DrawTextFormat.NoClip, Color.Red);
				}
				if(Environment.TickCount - gameOverTick >= 1000){
					gameFont.DrawText(null, "Press any key to continue.", 
						new Rectangle(25, 130, 0,0), DrawTextFormat.NoClip, Color.WhiteSmoke);
					UserHasControl =true;
				}
			}

			// Level has been completed.
			if(hasCompletedLevel && !hasCompletedGame){
				if(hasGameStarted){
					gameFont.DrawText(null, "Level Complete. Great Job!",
						new Rectangle(25, 75, 0,0), DrawTextFormat.NoClip, Color.Red);
					UserHasControl = false;
				}
				if(Environment.TickCount - gameOverTick >= 1000){
					gameFont.DrawText(null, "Press any key to start next level.", 
						new Rectangle(25, 130, 0,0), DrawTextFormat.NoClip, Color.WhiteSmoke);
					UserHasControl =true;
				}
			}
			// All levels have been completed.
			if(hasCompletedGame){
				if(hasGameStarted){
					gameFont.DrawText(null, "Mission Complete. Great Job.", 
						new Rectangle(25, 75, 0,0), DrawTextFormat.NoClip, Color.Red);
					UserHasControl = false;
				}
				if(Environment.TickCount - gameOverTick >= 1000)
					gameFont.DrawText(null, "Press escape key end game.",
						new Rectangle(25, 130, 0, 0), DrawTextFormat.NoClip, Color.WhiteSmoke);
			}

            device.EndScene();
            device.Present();
            // Invalidating at the end of every paint queues the next paint, which keeps the render
            // loop running.
            this.Invalidate();
        }
        /// <summary>
        /// Update the game frames.
        /// </summary>
        private void OnFrameUpdate() {
			// Nothing moves until the first key press starts the game, or while the game is over.
			if(isGameOver || !hasGameStarted) 
				return;
			// When a track reaches its end, a new one is picked at random from the same five.
			if(backgroundMusic.CurrentPosition == backgroundMusic.Duration){
				backgroundMusic.Stop();
				int rand = Utility.Rnd.Next(1,6);
				if(rand == 1)
					backgroundMusic.Open("..\\..\\oldvenus.mp3", true);
				if(rand == 2)
					backgroundMusic.Open("..\\..\\oldangel.mp3", true);
				if(rand == 3)
					backgroundMusic.Open("..\\..\\flyer.mp3", true);
				if(rand == 4)
					backgroundMusic.Open("..\\..\\bodybag.mp3", true);
				if(rand == 5)
					backgroundMusic.Open("..\\..\\leader.mp3", true);
			}
            elapsedTime = Utility.Timer(DirectXTimer.GetElapsedTime);
            spaceDepth0 += spaceSpeed * elapsedTime;
            spaceDepth1 += spaceSpeed * elapsedTime;
            // The two star fields leapfrog each other. When one passes depth 75 it moves 100 units
            // behind the other, and a new wave of obstacles is spawned 100 units beyond that. For
            // example, depth0 = 76 and depth1 = -24 give depth0 = -124, and new obstacles start at
            // -224.
            if (spaceDepth0 > 75) {
                spaceDepth0 = spaceDepth1 - SpaceSize;
                AddObstacles(spaceDepth0 - SpaceSize);
            }
            if (spaceDepth1 > 75) {
                spaceDepth1 = spaceDepth0 - SpaceSize;
                AddObstacles(spaceDepth1 - SpaceSize);
            }
			ship.Update(elapsedTime);


			foreach(Cannon cannon in cannons)
				 cannon.Update(elapsedTime, spaceSpeed);


			
			// Cannons and obstacles to remove are gathered in separate lists and removed after the
			// loops, so neither collection changes while it is being enumerated.
			Cannons toBeRemovedCannons = new Cannons();

			// Cannon shots that travel past depth -100 are dropped.
			foreach(Cannon c in cannons)
				if(c.Depth < -100.0)
					toBeRemovedCannons.Add(c);

			Obstacles toBeRemovedObstacles = new Obstacles();


			// An obstacle counts as passed once its depth goes beyond the ship's diameter minus 4.
			// Every obstacle passed, hit or not, raises the scroll speed by half the level
			// increment, up to 250.
			foreach (Obstacle o in obstacles)
				if (o.Depth > ship.Diameter - 4) {
					toBeRemovedObstacles.Add(o);
                    // as time goes on, the asteroids will come faster.
					spaceSpeed = spaceSpeed + spaceSpeedIncrement/2;
					if(spaceSpeed >= MaximumSpaceSpeed)
						spaceSpeed = MaximumSpaceSpeed;
                    // as time goes on, the ship goes faster.
					ship.IncrementSpeed();
				}
			foreach (Obstacle o in obstacles) {

				foreach(Cannon c in cannons){
					if (c.IsHittingObstacle(o.LocationX, o.LocationY, o.LocationZ, o.Radius)) {
						// Points grow with the square of the scroll speed over the ship speed. A
						// spaceSpeed of 50 and a ship speed of 10 give 50 * 5 = 250 points.
						score += (int)(spaceSpeed * (spaceSpeed/ship.Speed));
						spaceSpeed = spaceSpeed + spaceSpeedIncrement;
						objectsDestroyed++;
						// objectsDestroyed rises by one per hit, so the equality test fires exactly once
						// per level. level is raised here, before LoadLevel runs, so LoadLevel already
						// sees the next level's number. Level 6 exists only to mark that all five
						// levels are done.
						if(objectsDestroyed == objective){
							hasCompletedLevel = true;
							gameOverTick = Environment.TickCount;
							// The frame timer is stopped for the pause. LoadLevel and
							// LoadDefaultGameOptions start it again when the player presses a key.
							Utility.Timer(DirectXTimer.Stop);
							objectsDestroyed = 0;
							level++;
							if(level == 6)
								hasCompletedGame = true;
						}
						if(spaceSpeed >= MaximumSpaceSpeed)
							spaceSpeed = MaximumSpaceSpeed;
						ship.IncrementSpeed();
						o.PlayExplosion(soundDevice);
						toBeRemovedObstacles.Add(o);
						toBeRemovedCannons.Add(c);
						// One shot destroys the obstacle, so the volley's other shot flies on.
						break;
					}
				}
				o.Update(elapsedTime,spaceSpeed);


						
				if (o.IsHittingShip(ship.LocationX, ship.LocationY
					, ship.LocationZ, ship.Diameter)) {
					// A hit with lives left costs one life and pauses the game. A hit at zero
					// lives ends the game, so nine lives allow nine crashes and the tenth ends the
					// game.
					if(lives > 0){
						o.PlayExplosion(soundDevice);
						hasCrashed = true;
						gameOverTick = Environment.TickCount;
						Utility.Timer(DirectXTimer.Stop);
						lives--;
					}
					else{
						o.PlayExplosion(soundDevice);
						isGameOver = true;
						gameOverTick = Environment.TickCount;
						Utility.Timer(DirectXTimer.Stop);
					}
					toBeRemovedObstacles.Add(o);
					}
				}

			foreach(Cannon c in toBeRemovedCannons){
				cannons.Remove(c);
				c.Dispose();
			}
			toBeRemovedCannons.Clear();

            foreach (Obstacle o in toBeRemovedObstacles) {
                obstacles.Remove(o);
                o.Dispose();
            }
            toBeRemovedObstacles.Clear();
        }

        public static Mesh LoadMesh(Device device, string file,
		ref Material[] meshMaterials, ref Texture[] meshTextures) {
			ExtendedMaterial[] material;
			Mesh mesh = Mesh.FromFile(file, MeshFlags.Managed, device, out material);
			// If the file has no materials, the ref arrays are left as they were. A material with
			// no texture name keeps a null texture and is drawn untextured.
			if(material != null && material.Length > 0) {
				meshMaterials = new Material[material.Length];
				meshTextures = new Texture[material.Length];
				for(int i=0; i < material.Length; i++) {
					meshMaterials[i] = material[i].Material3D;
					if((material[i].TextureFilename != null) && 
						(material[i].TextureFilename != string.Empty))
						meshTextures[i] = TextureLoader.FromFile(device, @"..\..\" +
							material[i].TextureFilename);
				}
			}
			return mesh;
        }

		protected override void OnKeyUp(System.Windows.Forms.KeyEventArgs e){
			// Ship has stopped moving
			if(e.KeyCode == Keys.Left || e.KeyCode == Keys.NumPad4)
				ship.IsNotMoving = true;
			if(e.KeyCode == Keys.Right || e.KeyCode == Keys.NumPad6)
				ship.IsNotMoving = true;
			if(e.KeyCode == Keys.NumPad2 || e.KeyCode == Keys.Up)
				ship.IsNotMoving = true;
			if(e.KeyCode == Keys.NumPad8 || e.KeyCode == Keys.Down)
				ship.IsNotMoving = true;
			// Can shoot again.
			if(e.KeyCode == Keys.Space)
				hasFired = false;
		}
        protected override void OnKeyDown(
            System.Windows.Forms.KeyEventArgs e) {
			// User has complete our game.
			if(e.KeyCode == Keys.Escape) {
				// Escape always closes the form. After a completed game, the menu picture is shown
				// first and the thread waits 10 seconds before closing.
				if(hasCompletedGame) {
					this.Hide();
					Menu m = new Menu();
					m.ChangePic();
					m.Show();
					Application.DoEvents();
					Thread.Sleep(10000);
				}
				Close();
			}
			// User has control of the ship.
			else if(UserHasControl){
				// Move the ship Left
				if(e.KeyCode == Keys.Left || e.KeyCode == Keys.NumPad4){
					ship.IsMovingLeft = true;
					ship.IsMovingRight = false;
					ship.IsMovingUp = false;
					ship.IsMovingDown = false;
					ship.IsNotMoving = false;
				}
				// Move the ship Right
				if(e.KeyCode == Keys.NumPad6 || e.KeyCode == Keys.Right){
					ship.IsMovingLeft = false;
					ship.IsMovingRight = true;
					ship.IsMovingUp = false;
					ship.IsMovingDown = false;
					ship.IsNotMoving = false;
				}
				// This clears every direction flag but leaves IsNotMoving unchanged.
				if(e.KeyCode == Keys.NumPad5 || e.KeyCode == Keys.S){
					ship.IsMovingRight = false;
					ship.IsMovingLeft = false;
					ship.IsMovingUp = false;
					ship.IsMovingDown = false;
				}
				// Move the ship Up
				if(e.KeyCode == Keys.NumPad2 || e.KeyCode == Keys.Up){
					ship.IsMovingUp = true;
					ship.IsMovingDown = false;
					ship.IsMovingRight = false;
					ship.IsMovingLeft = false;
					ship.IsNotMoving = false;
				}
				// Move the ship Down
				if(e.KeyCode == Keys.NumPad8 || e.KeyCode == Keys.Down){
					ship.IsMovingUp = false;
					ship.IsMovingDown = true;
					ship.IsMovingRight = false;
					ship.IsMovingLeft = false;
					ship.IsNotMoving = false;
				}
				// Shoot, player can only shoot again after releasing the fire key.
				if(e.KeyCode == Keys.Space && !hasFired ){
					// One volley fires two shots from different offsets of the ship, and only the
					// first plays the cannon sound.
					Cannon leftCannon = new Cannon(device, ship.LocationX + .50f,
						ship.LocationY, ship.LocationZ - 1.0f);
					leftCannon.playCannon(soundDevice);
					cannons.Add(leftCannon);
					cannons.Add(new Cannon(device, ship.LocationX - 1.3f,
						ship.LocationY, ship.LocationZ - 1.0f));
					hasFired = true;
				}
				// Used to reset game values so user can restart after dying.
				if(isGameOver)
						LoadDefaultGameOptions();
				// Used to load the next level.
				if(hasCompletedLevel || hasCrashed)
					LoadLevel();
				// Game is not over once user presses any key.
				isGameOver = false;
				// Game has started.
				hasGameStarted = true;
				// User hasn't crashed if are here.
				hasCrashed = false;
				// If we are here user hasn't completed a level, if completed we loadLevel()
				hasCompletedLevel = false;
			}
        }
		/// <summary>
		/// Adds a group of obstacles for the current level.
		/// </summary>
		/// <param name="minDepth">depth where new obstacles start.</param>
        private void AddObstacles(float minDepth) {
            // The number of obstacles per wave comes from the ship's size. With a diameter of 2,
            // (100 / 2 - 1) / 4 = 12.25 becomes 12 obstacles, each given (100 / 12 - 2) / 2 ≈ 3.17
            // units of random depth. If the diameter is large enough to make howMany zero, no
            // obstacles are added.
            int howMany = (int)((SpaceSize/ship.Diameter - 1) / 4);
            float randomDepthRange = (SpaceSize/howMany - ship.Diameter)/2;
            for (int i = 0; i < howMany; i++) {
                float z = minDepth - (float)Utility.Rnd.NextDouble()
                    * randomDepthRange;
				// Each later obstacle is pushed a further two diameters back, so a wave of 12 with
				// diameter 2 spans about 48 units plus the random jitter.
				z -= i * (ship.Diameter * 2);
                float x = Utility.Rnd.Next(-5, 5);
                float y = Utility.Rnd.Next(-5, 5);
				if(level == 1){
					int rand = Utility.Rnd.Next(1,4);
					if(rand == 1)
						obstacles.Add(new Obstacle(device, x, y, z, obstacleMesh1, obstacleMaterials1, obstacleTextures1, true));
					if(rand == 2)
						 obstacles.Add(new Obstacle(device, x, y, z, obstacleMesh2, obstacleMaterials2, obstacleTextures2, true));
					if(rand == 3)
						 obstacles.Add(new Obstacle(device, x, y, z, obstacleMesh3, obstacleMaterials3, obstacleTextures3, true));
				}
				if(level == 2)
					obstacles.Add(new Obstacle(device, x, y, z, obstacleMesh4, obstacleMaterials4, obstacleTextures4, true));
				if(level == 3){
					int rand = Utility.Rnd.Next(1,5);
					if(rand == 1)
							obstacles.Add(new Obstacle(device, x, y, z, obstacleMesh1, obstacleMaterials1, obstacleTextures1, true));
					if(rand == 2)
						obstacles.Add(new Obstacle(device, x, y, z, obstacleMesh2, obstacleMaterials2, obstacleTextures2, true));
					if(rand == 3)
						obstacles.Add(new Obstacle(device, x, y, z, obstacleMesh3, obstacleMaterials3, obstacleTextures3, true));
					if(rand == 4)
						obstacles.Add(new Obstacle(device, x, y, z, obstacleMesh4, obstacleMaterials4, obstacleTextures4, true));
				}
				if(level == 4)
					obstacles.Add(new Obstacle(device, x, y, z, obstacleMesh5, obstacleMaterials5, obstacleTextures5, false));
				if(level == 5){
					int rand = Utility.Rnd.Next(1,6);
					if(rand == 1)
						obstacles.Add(new Obstacle(device, x, y, z, obstacleMesh1, obstacleMaterials1, obstacleTextures1, true));
					if(rand == 2)
						obstacles.Add(new Obstacle(device, x, y, z, obstacleMesh2, obstacleMaterials2, obstacleTextures2, true));
					if(rand == 3)
						obstacles.Add(new Obstacle(device, x, y, z, obstacleMesh3, obstacleMaterials3, obstacleTextures3, true));
					if(rand == 4)
						obstacles.Add(new Obstacle(device, x, y, z, obstacleMesh4, obstacleMaterials4, obstacleTextures4, true));
					if(rand == 5)
						obstacles.Add(new Obstacle(device, x, y, z, obstacleMesh5, obstacleMaterials5, obstacleTextures5, false));
				}				
			}
            
        }
    }
}
