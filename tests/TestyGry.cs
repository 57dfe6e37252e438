// Drives the real Game1 with its real content, one frame at a time, under Xvfb.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace WczytywanieModelu.Testy
{
    // One Game a process: SDL and GLX cannot make a second one after the first is disposed.
    public class Gra
    {
        /// <summary>
        /// These P/Invoke bindings load SDL2 by file name. The constructor uses them to attach and
        /// open a virtual joystick, and Back uses them to press its buttons.
        /// </summary>
        const string Sdl = "libSDL2-2.0.so.0";
        [DllImport(Sdl)] static extern int SDL_JoystickAttachVirtual(int typ, int osie, int przyciski, int krzyzaki);
        [DllImport(Sdl)] static extern IntPtr SDL_JoystickOpen(int indeks);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr pad, int przycisk, byte stan);
        [DllImport(Sdl)] static extern void SDL_GameControllerUpdate();

        /// <summary>
        /// The field initializer builds Game1 before the constructor body runs, so the virtual pad
        /// is attached before the first frame.
        /// </summary>
        public readonly Game1 Game1 = new Game1();
        public bool Wyjscie;
        /// <summary>
        /// This handle stays open for the fixture's whole life; Back needs it to set button states.
        /// </summary>
        readonly IntPtr pad;

        /// <summary>
        /// The arguments 1, 6, 15, 0 ask SDL for a game-controller-type joystick with 6 axes, 15
        /// buttons and no hats; the returned device index is then opened.
        /// </summary>
        public Gra()
        {
            // SDL's virtual game controller, which the first frame connects as PlayerIndex.One.
            pad = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, 15, 0));
            // With a fixed step off, each RunOneFrame runs one Update and Draw without waiting for
            // a target frame time, so tests advance exactly one frame per call.
            Game1.IsFixedTimeStep = false;
            // The exit request is recorded and cancelled, so a test can see Exit was asked while
            // the single Game keeps running for the remaining tests.
            Game1.Exiting += (s, e) => { Wyjscie = true; e.Cancel = true; };
            // The first frame initializes the game and loads its content before any test runs.
            Game1.RunOneFrame();
        }

        public void Back(byte stan)
        {
            // SDL's controller button 4 is Back; stan 1 presses it, 0 releases it.
            SDL_JoystickSetVirtualButton(pad, 4, stan);
            SDL_GameControllerUpdate();
        }
    }

    /// <summary>
    /// xUnit shares one Gra among all these tests, in no fixed order, so each check reads its
    /// starting values first and compares relative changes.
    /// </summary>
    public class TestyGry(Gra gra) : IClassFixture<Gra>
    {
        /// <summary>
        /// The ContentManager returns its cached instance, so this is the very Effect the game
        /// uses, which lets Assert.Same succeed.
        /// </summary>
        Effect Efekt => gra.Game1.Content.Load<Effect>("Efekt");
        Matrix Parametr(string nazwa) => Efekt.Parameters[nazwa].GetValueMatrix();
        /// <summary>
        /// Reflection reads private Game1 fields; a wrong name makes GetField return null and
        /// GetValue then throws.
        /// </summary>
        Matrix Pole(string nazwa) => (Matrix)typeof(Game1).GetField(nazwa, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gra.Game1);

        // Holds the keys for one frame: DesktopGL keeps the held keys in Keyboard._keys.
        void Klatka(params Keys[] klawisze)
        {
            // Keyboard.GetState reads this static list, so keys added before the frame and cleared
            // after it are held for exactly one Update.
            var wcisniete = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            wcisniete.AddRange(klawisze);
            gra.Game1.RunOneFrame();
            wcisniete.Clear();
        }

        [Fact]
        public void StartRysujeModelEfektem()
        {
            Klatka();
            var tresc = gra.Game1.Content;
            Assert.All(tresc.Load<Model>("teapot_LR").Meshes.SelectMany(m => m.MeshParts), czesc => Assert.Same(Efekt, czesc.Effect));
            Assert.Equal(Color.CornflowerBlue.ToVector4(), Efekt.Parameters["Color"].GetValueVector4());
            Assert.True(Efekt.Parameters["TeksturowanieWlaczone"].GetValueBoolean());
            Assert.Same(tresc.Load<Texture2D>("Lena"), Efekt.Parameters["Tekstura"].GetValueTexture2D());
            Assert.Same(tresc.Load<Texture2D>("Tekstura_Alfa"), Efekt.Parameters["Tekstura2"].GetValueTexture2D());

            var bufor = gra.Game1.GraphicsDevice.PresentationParameters;
            var piksele = new Color[bufor.BackBufferWidth * bufor.BackBufferHeight];
            gra.Game1.GraphicsDevice.GetBackBufferData(piksele);
            Assert.Equal(Color.Black, piksele[0]);
            // Half the pixel count plus half a row picks the centre: at 800×480, 192000 + 400 is
            // pixel (400, 240).
            var srodek = piksele[piksele.Length / 2 + bufor.BackBufferWidth / 2];
            Assert.True(srodek.B > 100, $"środek: {srodek}");
        }

        // The key turns World and PrzeksztalceniaSwiata by przeksztalcenie.
        void SprawdzSwiat(Keys klawisz, Matrix przeksztalcenie)
        {
            var swiat = Parametr("World");
            var kumulowane = Parametr("PrzeksztalceniaSwiata");
            Klatka(klawisz);
            // Exact equality needs the game to right-multiply the old matrix by the same step, new
            // = old × przeksztalcenie.
            Assert.Equal(swiat * przeksztalcenie, Parametr("World"));
            Assert.Equal(kumulowane * przeksztalcenie, Parametr("PrzeksztalceniaSwiata"));
        }

        [Fact]
        public void StrzalkiObracajaModel()
        {
            SprawdzSwiat(Keys.Left, Matrix.CreateRotationY(-.01f));
            SprawdzSwiat(Keys.Right, Matrix.CreateRotationY(.01f));
            SprawdzSwiat(Keys.Up, Matrix.CreateRotationX(-.01f));
            SprawdzSwiat(Keys.Down, Matrix.CreateRotationX(.01f));
        }

        [Fact]
        public void PageUpIPageDownSkaluja()
        {
            SprawdzSwiat(Keys.PageUp, Matrix.CreateScale(1.01f));
            SprawdzSwiat(Keys.PageDown, Matrix.CreateScale(.99f));
        }

        // View turns by obrot about the model, then moves by przesuniecie; World stays.
        void SprawdzWidok(Keys klawisz, Matrix obrot, Matrix przesuniecie)
        {
            var swiat = Parametr("World");
            // Shifting +2.5 in z, rotating, then shifting back rotates the view about the
            // view-space point (0, 0, −2.5).
            var widok = Pole("View") * Matrix.CreateTranslation(0, 0, 2.5f) * obrot * Matrix.CreateTranslation(0, 0, -2.5f) * przesuniecie;
            Klatka(klawisz);
            Assert.Equal(widok, Pole("View"));
            // WorldViewProjection must be rebuilt from the unchanged World and the new View and
            // Projection, in that order.
            Assert.Equal(swiat * widok * Pole("Projection"), Parametr("WorldViewProjection"));
            Assert.Equal(swiat, Parametr("World"));
        }

        [Fact]
        public void ADWSObracajaKamereWokolModelu()
        {
            SprawdzWidok(Keys.A, Matrix.CreateRotationY(-.01f), Matrix.Identity);
            SprawdzWidok(Keys.D, Matrix.CreateRotationY(.01f), Matrix.Identity);
            SprawdzWidok(Keys.W, Matrix.CreateRotationX(-.01f), Matrix.Identity);
            SprawdzWidok(Keys.S, Matrix.CreateRotationX(.01f), Matrix.Identity);
            // Q must leave the view exactly as it was.
            SprawdzWidok(Keys.Q, Matrix.Identity, Matrix.Identity);
        }

        [Fact]
        public void InsertIDeletePrzesuwajaKamere()
        {
            SprawdzWidok(Keys.Insert, Matrix.Identity, Matrix.CreateTranslation(0, 0, .1f));
            SprawdzWidok(Keys.Delete, Matrix.Identity, Matrix.CreateTranslation(0, 0, -.1f));
        }

        [Fact]
        public void BackNaPadzieKonczyGre()
        {
            // Wyjscie is shared fixture state, so it is cleared before checking that a frame
            // without Back does not ask to exit.
            gra.Wyjscie = false;
            Klatka();
            Assert.False(gra.Wyjscie);
            gra.Back(1);
            Klatka();
            // Back is released after its frame so later tests do not see it held; Wyjscie was
            // already set during that frame.
            gra.Back(0);
            Assert.True(gra.Wyjscie);
        }
    }
}
