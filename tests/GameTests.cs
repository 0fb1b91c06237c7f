using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.DirectX.AudioVideoPlayback;
using Microsoft.DirectX.Direct3D;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Asteroids.Tests
{
	public class GameTests : System.IDisposable
	{
		private readonly TestGame game = new TestGame();

		/// <summary>
		/// xUnit builds a new GameTests for each test, so each test gets a fresh TestGame and
		/// disposes it here.
		/// </summary>
		public void Dispose() {
			game.Dispose();
		}

		/// <summary>
		/// The menu test shows UserHasControl set after one frame, so a frame runs before Enter
		/// starts a game.
		/// </summary>
		private void StartGame() {
			game.Frame();
			game.Press(Keys.Enter);
		}

		/// <summary>
		/// Releasing Space matters: the shots test shows that a held Space fires only once, so the
		/// next Fire would add nothing.
		/// </summary>
		private void Fire() {
			game.Press(Keys.Space);
			game.Release(Keys.Space);
		}

		private Obstacle AddRockBeforeLeftCannon() {
			return game.AddRock(game.Ship.LocationX + 0.5f, game.Ship.LocationY, -20);
		}

		/// <summary>
		/// The rock sits on the ship's line three units in front of it, and frames are painted
		/// until either a crash or game over, since a crash with no lives left ends the game
		/// instead.
		/// </summary>
		private void CrashIntoARock() {
			game.AddRock(game.Ship.LocationX, game.Ship.LocationY, game.Ship.LocationZ - 3);
			game.PaintUntil(() => game.Get<bool>("hasCrashed") || game.Get<bool>("isGameOver"));
		}

		/// <summary>
		/// Reads a private instance field; a wrong name makes GetField return null and the call
		/// throw.
		/// </summary>
		private static T Field<T>(object owner, string name) {
			return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		[Fact]
		public void MenuStartOpensTheGameWindowAskingForAKey() {
			Menu menu = new Menu();
			menu.Show();
			Field<Button>(menu, "startButton").PerformClick();
			Assert.True(menu.StartGame);
			// Close on a form shown modelessly also disposes it.
			Assert.True(menu.IsDisposed);
			Assert.Equal(new Size(AsteroidGame.ScreenWidth, AsteroidGame.ScreenHeight), game.ClientSize);
			game.Frame();
			Assert.True(game.Get<bool>("UserHasControl"));
		}

		[Fact]
		public void ClosingTheMenuWithoutStartEndsTheProgram() {
			// Main runs on its own background thread, so a hang fails the Join after ten seconds
			// instead of keeping the test process alive.
			Thread main = new Thread(() => {
				Application.Idle += (sender, e) => {
					foreach (Menu menu in Application.OpenForms.OfType<Menu>().ToList())
						menu.Close();
				};
				typeof(AsteroidGame).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
			});
			main.IsBackground = true;
			main.Start();
			Assert.True(main.Join(10000));
		}

		[Fact]
		public void AKeyStartsANewGame() {
			game.Set("score", 300);
			StartGame();
			Assert.True(game.Get<bool>("hasGameStarted"));
			Assert.False(game.Get<bool>("isGameOver"));
			Assert.Equal(new[] { 0, 9, 1, 75 }, new[] { "score", "lives", "level", "objective" }.Select(f => game.Get<int>(f)));
		}

		[Fact]
		public void KeysFlyTheShipAndReleasingOrSStopsIt() {
			StartGame();
			Ship ship = game.Ship;
			float x = ship.LocationX;
			game.Press(Keys.Left);
			game.Frame();
			game.Frame();
			Assert.True(ship.LocationX > x);
			game.Release(Keys.Left);
			x = ship.LocationX;
			game.Frame();
			Assert.Equal(x, ship.LocationX);
			float y = ship.LocationY;
			game.Press(Keys.NumPad8);
			game.Frame();
			game.Frame();
			Assert.True(ship.LocationY < y);
			game.Press(Keys.S);
			y = ship.LocationY;
			game.Frame();
			Assert.Equal(y, ship.LocationY);
		}

		[Fact]
		public void TheShipStaysInsideTheBorders() {
			Ship ship = game.Ship;
			ship.IsMovingLeft = true;
			// A ten-second update moves far enough that the Min and Max in Ship.Update pin
			// LocationX to the border.
			ship.Update(10);
			Assert.Equal(AsteroidGame.Left, ship.LocationX);
			ship.IsMovingLeft = false;
			ship.IsMovingRight = true;
			ship.Update(10);
			Assert.Equal(AsteroidGame.Right, ship.LocationX);
			// IsMovingRight is still set, but X already sits at Right, so only Y changes.
			ship.IsMovingUp = true;
			ship.Update(10);
			Assert.Equal(AsteroidGame.Top, ship.LocationY);
			ship.IsMovingUp = false;
			ship.IsMovingDown = true;
			ship.Update(10);
			Assert.Equal(AsteroidGame.Bottom, ship.LocationY);
		}

		[Fact]
		public void SpaceFiresTwoShotsOncePerPressAndShotsPastDepth100Go() {
			StartGame();
			Cannons cannons = game.Get<Cannons>("cannons");
			game.Press(Keys.Space);
			// A second press without a release adds no shots; each new press adds two.
			game.Press(Keys.Space);
			Assert.Equal(2, cannons.Count);
			game.Release(Keys.Space);
			game.Press(Keys.Space);
			Assert.Equal(4, cannons.Count);
			// A shot deeper than -100 is dropped on the next frame, so the count goes from 4 to 3.
			cannons[0].Depth = -101;
			game.Frame();
			Assert.Equal(3, cannons.Count);
		}

		[Fact]
		public void EachLeapfrogBringsAWaveAndPassedRocksSpeedUpSpace() {
			StartGame();
			Obstacles obstacles = game.Get<Obstacles>("obstacles");
			game.Set("spaceDepth0", 74.99f);
			game.Frame();
			Assert.True(game.Get<float>("spaceDepth0") < game.Get<float>("spaceDepth1"));
			Assert.Equal(12, obstacles.Count);
			Assert.All(obstacles, o => Assert.True(o.Depth < -200));
			// Depth -1.99 is already beyond Diameter - 4 = -2, so after one frame the rock counts
			// as passed. Ship.IncrementSpeed then takes Speed from 10 to 10.1.
			Obstacle passed = game.AddRock(-3, -5, -1.99f);
			game.Frame();
			Assert.DoesNotContain(passed, obstacles);
			Assert.Equal(30.25f, game.Get<float>("spaceSpeed"));
			Assert.Equal(10.1f, game.Ship.Speed);
		}

		[Fact]
		public void AShotHittingARockRemovesBothAndScores() {
			StartGame();
			Obstacle rock = AddRockBeforeLeftCannon();
			Fire();
			game.PaintUntil(() => game.Get<int>("objectsDestroyed") > 0);
			Assert.DoesNotContain(rock, game.Get<Obstacles>("obstacles"));
			// Two shots were fired and only one met the rock, so one shot remains.
			Assert.Single(game.Get<Cannons>("cannons"));
			Assert.Equal(30 * 30 / 10, game.Get<int>("score"));
			Assert.Equal(1, game.Get<int>("objectsDestroyed"));
		}

		[Fact]
		public void ReachingTheObjectiveCompletesTheLevelAndAKeyASecondLaterStartsTheNext() {
			StartGame();
			// Level one's objective is 75, so one more kill completes the level.
			game.Set("objectsDestroyed", 74);
			AddRockBeforeLeftCannon();
			Fire();
			game.PaintUntil(() => game.Get<bool>("hasCompletedLevel"));
			Assert.Equal(2, game.Get<int>("level"));
			// An Enter straight away is ignored; only a press after the pause goes on.
			game.Press(Keys.Enter);
			Assert.True(game.Get<bool>("hasCompletedLevel"));
			game.PressAfterPause(Keys.Enter);
			Assert.False(game.Get<bool>("hasCompletedLevel"));
			Assert.Equal(100, game.Get<int>("objective"));
			Assert.Equal(50f, game.Get<float>("spaceSpeed"));
		}

		[Fact]
		public void EachLevelHasItsObjectiveAndSpeedIncrement() {
			int[] objectives = { 100, 125, 135, 150 };
			for (int level = 2; level <= 5; level++) {
				game.Set("level", level);
				game.Call("LoadLevel");
				Assert.Equal(objectives[level - 2], game.Get<int>("objective"));
				Assert.Equal(level - 1, game.Get<float>("spaceSpeedIncrement"));
			}
		}

		[Fact]
		public void AfterLevelFiveEscapeShowsTheMissionPictureAndEnds() {
			StartGame();
			game.Set("level", 5);
			game.Set("objective", 150);
			game.Set("objectsDestroyed", 149);
			AddRockBeforeLeftCannon();
			Fire();
			game.PaintUntil(() => game.Get<bool>("hasCompletedGame"));
			game.Press(Keys.Escape);
			Assert.True(game.IsDisposed);
			Menu shown = Application.OpenForms.OfType<Menu>().Single();
			// A fresh Menu shows the title picture, so a different top-left pixel shows that
			// ChangePic put the mission picture in the menu left open.
			Color title = ((Bitmap)Field<PictureBox>(new Menu(), "picture").Image).GetPixel(0, 0);
			Assert.True(shown.Visible);
			Assert.NotEqual(title, ((Bitmap)Field<PictureBox>(shown, "picture").Image).GetPixel(0, 0));
			shown.Dispose();
		}

		[Fact]
		public void FlyingIntoARockCostsALifeAndAKeyASecondLaterGoesOn() {
			StartGame();
			CrashIntoARock();
			Assert.True(game.Get<bool>("hasCrashed"));
			// Nine lives at the start, so one crash leaves 8.
			Assert.Equal(8, game.Get<int>("lives"));
			game.Press(Keys.Enter);
			Assert.True(game.Get<bool>("hasCrashed"));
			game.PressAfterPause(Keys.Enter);
			Assert.False(game.Get<bool>("hasCrashed"));
			Assert.Empty(game.Get<Obstacles>("obstacles"));
		}

		[Fact]
		public void ACrashWithNoLifeLeftEndsTheGameAndAKeyStartsANewOne() {
			StartGame();
			game.Set("lives", 0);
			game.Set("score", 300);
			CrashIntoARock();
			Assert.True(game.Get<bool>("isGameOver"));
			game.PressAfterPause(Keys.Enter);
			Assert.False(game.Get<bool>("isGameOver"));
			Assert.Equal(9, game.Get<int>("lives"));
			Assert.Equal(0, game.Get<int>("score"));
		}

		[Fact]
		public void WhenATrackEndsAnotherPlays() {
			Audio music = game.Get<Audio>("backgroundMusic");
			StartGame();
			Assert.True(music.Playing);
			// In the Audio stub, CurrentPosition stops at Duration and Stop clears Playing.
			// Playing with a position below Duration therefore means Open was called again with
			// autoRun.
			Thread.Sleep((int)(music.Duration * 1000) + 100);
			game.Frame();
			Assert.True(music.Playing);
			Assert.True(music.CurrentPosition < music.Duration);
		}

		[Fact]
		public void EscapeEndsTheGame() {
			StartGame();
			game.Press(Keys.Escape);
			Assert.True(game.IsDisposed);
		}

		[Fact]
		public void ResizingTheWindowSetsTheDeviceUpAgain() {
			StartGame();
			Ship ship = game.Ship;
			AddRockBeforeLeftCannon();
			// The Direct3D stub's OnResize rebuilds the back buffer and raises DeviceReset only
			// when the size changed and is not zero. The final Frame then draws into the new
			// buffer.
			game.ClientSize = new Size(640, 480);
			Assert.NotSame(ship, game.Ship);
			Assert.Empty(game.Get<Obstacles>("obstacles"));
			game.Frame();
		}

		[Fact]
		public void TheTimerCountsNothingWhileStopped() {
			Utility.Timer(DirectXTimer.Start);
			Thread.Sleep(50);
			Assert.InRange(Utility.Timer(DirectXTimer.GetElapsedTime), 0.04f, 0.5f);
			Utility.Timer(DirectXTimer.Stop);
			Thread.Sleep(50);
			Assert.Equal(0, Utility.Timer(DirectXTimer.GetElapsedTime));
			// Start stamps the time again, so the 50 ms paused before it are not counted.
			Utility.Timer(DirectXTimer.Start);
			Assert.InRange(Utility.Timer(DirectXTimer.GetElapsedTime), 0f, 0.04f);
		}

		[Fact]
		public void FastShotsAndRocksCannotJumpOverWhatTheyMeet() {
			Cannon shot = new Cannon(game.Get<Device>("device"), 0, 0, -5);
			// Depth becomes -5 - 2 * 100 * 0.1 = -25, and travel is 3 * 100 * 0.1 = 30. For z =
			// -15, dz = -15 - max(-25, min(-15, 5)) = 0, a hit. For z = -40, dz = -15, a miss. For
			// x = 2, dx * dx = 4 > 1.25², a miss.
			shot.Update(0.1f, 100);
			Assert.True(shot.IsHittingObstacle(0, 0, -15, 1));
			Assert.False(shot.IsHittingObstacle(0, 0, -40, 1));
			Assert.False(shot.IsHittingObstacle(2, 0, -15, 1));
			Obstacle rock = game.AddRock(0, 0, -10);
			// LocationZ goes from -10 to 0 with step 10. For the ship at -4, dz = -4 - max(-10,
			// min(-4, 0)) = 0, so the test is a hit. Reach is Radius + 1, so with a Radius of 1,
			// dy = 3 misses.
			rock.Update(0.1f, 100);
			Assert.True(rock.IsHittingShip(0, 0, -4, 2));
			Assert.False(rock.IsHittingShip(0, 3, -4, 2));
		}
	}
}
