using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;

namespace WczytywanieModelu
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        Matrix World, View, Projection;
        Effect efekt;
        Model model;
        Vector3 PozycjaKamery = new Vector3(0, 0, 2.5f);
        KeyboardState poprzedniStanKlawiatury = Keyboard.GetState();
        Matrix kumulowaniePrzeksztalcenieSwiata = Matrix.Identity;
        RasterizerState wypelnianieObrysu;
        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            IsMouseVisible = true;
        }


        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // The view volume is 2 units high at the near plane (distance 1), with the width
            // scaled by the aspect ratio. For example, 800x480 gives a width of about 3.33. The
            // far plane is at 100.
            Projection = Matrix.CreatePerspective(2.0f * this.graphics.GraphicsDevice.Viewport.AspectRatio, 2, 1, 100.0f);

            View = Matrix.CreateLookAt(PozycjaKamery, Vector3.Zero, Vector3.Up);

            // Scale is applied before translation, so the model is first shrunk to 2.5% of its
            // size and then moved down 0.6 units in world space.
            World = Matrix.CreateScale(.025f) * Matrix.CreateTranslation(0, -.6f, 0);
            
            
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            efekt = Content.Load<Effect>("Efekt");
            efekt.Parameters["Color"].SetValue(Color.CornflowerBlue.ToVector4());
            // Gives a valid starting value before the first Update. Update sets it again every
            // frame.
            efekt.Parameters["WorldViewProjection"].SetValue(World * View * Projection);
            efekt.Parameters["World"].SetValue(World);
            efekt.Parameters["TeksturowanieWlaczone"].SetValue(true);
            efekt.Parameters["Tekstura"].SetValue(Content.Load<Texture2D>("Lena"));
            efekt.Parameters["Tekstura2"].SetValue(Content.Load<Texture2D>("Tekstura_Alfa"));
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            model = Content.Load<Model>("teapot_LR");
            foreach (ModelMesh mesh in model.Meshes)
            {
                // Every mesh part draws with the one shared effect, so the parameters set on efekt
                // apply to the whole model.
                foreach (ModelMeshPart element in mesh.MeshParts) element.Effect = efekt;
            }
            // One state object for the whole game, set on every frame. Culling is switched off so
            // back faces are drawn too.
            wypelnianieObrysu = new RasterizerState();
            wypelnianieObrysu.CullMode = CullMode.None;
            wypelnianieObrysu.FillMode = FillMode.Solid;

        }
        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// game-specific content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {

            GamePadState gamepad = GamePad.GetState(PlayerIndex.One);
            // Allows the game to exit
            if (gamepad.Buttons.Back == ButtonState.Pressed)
                this.Exit();
            KeyboardState stanKlawiatury = Keyboard.GetState();
            Matrix przeksztalcenie = Matrix.Identity;
            // Each key pressed in a frame rotates the model by 0.01 radians, so the rotation speed
            // depends on the frame rate.
            if (stanKlawiatury.IsKeyDown(Keys.Left)) przeksztalcenie *= Matrix.CreateRotationY(-.01f);
            if (stanKlawiatury.IsKeyDown(Keys.Right)) przeksztalcenie *= Matrix.CreateRotationY(.01f);
            if (stanKlawiatury.IsKeyDown(Keys.Up)) przeksztalcenie *= Matrix.CreateRotationX(-.01f);
            if (stanKlawiatury.IsKeyDown(Keys.Down)) przeksztalcenie *= Matrix.CreateRotationX(.01f);
           
            // Moves the view out by the camera distance so the A/D/W/S rotations that follow turn
            // the camera about the model rather than about the eye. The translation after them
            // moves it back. This runs whenever any key is down, but the two translations cancel
            // when no rotation key is held.
            if (stanKlawiatury.GetPressedKeys().Count() > 0) View *= Matrix.CreateTranslation(0, 0, 2.5f);
            if (stanKlawiatury.IsKeyDown(Keys.A)) View *= Matrix.CreateRotationY(-.01f);
            if (stanKlawiatury.IsKeyDown(Keys.D)) View *= Matrix.CreateRotationY(.01f);
            if (stanKlawiatury.IsKeyDown(Keys.W)) View *= Matrix.CreateRotationX(-.01f);
            if (stanKlawiatury.IsKeyDown(Keys.S)) View *= Matrix.CreateRotationX(.01f);
            // Undoes the translation above. It must come after the rotations, or the camera
            // would turn about its own position instead of orbiting.
            if (stanKlawiatury.GetPressedKeys().Count() > 0) View *= Matrix.CreateTranslation(0, 0, -2.5f);
            if (stanKlawiatury.IsKeyDown(Keys.PageUp)) przeksztalcenie *= Matrix.CreateScale(1.01f);
            if (stanKlawiatury.IsKeyDown(Keys.PageDown)) przeksztalcenie *= Matrix.CreateScale(.99f);
            if (stanKlawiatury.IsKeyDown(Keys.Insert)) View *= Matrix.CreateTranslation(0, 0, .1f);
            if (stanKlawiatury.IsKeyDown(Keys.Delete)) View *= Matrix.CreateTranslation(0, 0, -.1f);
            // World and the effect parameters are updated every frame, even with no key held. In
            // that case przeksztalcenie is the identity and leaves them unchanged.
            World *= przeksztalcenie;
            // Accumulates only the keyboard rotations and scales, without the initial scale and
            // offset from Initialize. The shader receives it separately as PrzeksztalceniaSwiata.
            kumulowaniePrzeksztalcenieSwiata *= przeksztalcenie;
            efekt.Parameters["WorldViewProjection"].SetValue(World*View*Projection);
            efekt.Parameters["World"].SetValue(World);
            efekt.Parameters["PrzeksztalceniaSwiata"].SetValue(kumulowaniePrzeksztalcenieSwiata);

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice device = GraphicsDevice;
            device.Clear(Color.Black);
            device.RasterizerState = wypelnianieObrysu;
            device.BlendState = BlendState.Opaque;
            foreach (ModelMesh mesh in model.Meshes) mesh.Draw();
            base.Draw(gameTime);
        }
    }
}
