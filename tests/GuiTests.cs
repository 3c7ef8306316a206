using System;
using System.Collections.Generic;
using GUI2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Tests
{
    public class GuiTests
    {
        static readonly string[] StoryMode = { "Buttons/en/StoryMode_Normal", "Buttons/en/StoryMode_Focused", "Buttons/en/StoryMode_Pressed" };
        static readonly string[] Options = { "Buttons/en/Options_Normal", "Buttons/en/Options_Focused", "Buttons/en/Options_Pressed" };
        static readonly string[] Exit = { "Buttons/en/Exit_Normal", "Buttons/en/Exit_Focused", "Buttons/en/Exit_Pressed" };

        [Fact]
        public void PadFocusMovesDownWithRepeatAndUpSkippingWhatTakesNoFocus()
        {
            List<int> focus = new List<int>();
            GuiGame.Play("wait 2;stick 0 -1;wait 70;stick 0 0;wait 2;press DPadUp;wait 2;press DPadUp;wait 2",
                screen =>
                {
                    screen.Add(new Button(screen, StoryMode, new Vector2(0.5f, 0.25f)));
                    screen.Add(new Label(screen, "Common/Title_Small", new Vector2(0.5f, 0.05f)));
                    screen.Add(new Button(screen, Options, new Vector2(0.5f, 0.4f)) { Enabled = false });
                    screen.Add(new Button(screen, Exit, new Vector2(0.5f, 0.55f)));
                },
                screen => Record(focus, screen.FocusedIndex()));

            // Held down for 71 frames: a move at once and one each half second (0 -> 3 -> 0, past the label and the
            // disabled button, wrapping at the end); then two presses up (0 -> 3 -> 0).
            Assert.Equal(new[] { -1, 0, 3, 0, 3, 0 }, focus);
        }

        [Fact]
        public void AButtonIsPressedByAWhenFocusedAndByAMouseClickOnIt()
        {
            List<string> pressed = new List<string>();
            string output = GuiGame.Play("wait 2;press A;press DPadDown;press A;mouse 700 300;wait 2;look;click;mouse 10 10;click;wait 2",
                screen =>
                {
                    Button story = new Button(screen, StoryMode, new Vector2(0.5f, 0.25f));
                    Button options = new Button(screen, Options, new Vector2(0.5f, 0.4f));
                    story.ButtonPressedEvent += (sender, args) => pressed.Add("story");
                    options.ButtonPressedEvent += (sender, args) => pressed.Add("options");
                    screen.Add(story);
                    screen.Add(options);
                });

            // A does nothing before a button has the focus; a click outside both buttons does nothing.
            Assert.Equal(new[] { "story", "options" }, pressed);
            string frame = GameRun.LastLook(output);
            Assert.Contains("Buttons/en/Options_Focused", frame);
            Assert.Contains("Buttons/en/StoryMode_Normal", frame);
        }

        [Fact]
        public void SliderComboBoxAndListBoxChangeByPadAndMouse()
        {
            List<string> values = new List<string>();
            Slider slider = null;
            ComboBox combo = null;
            ListBox list = null;
            GuiGame.Play("wait 2;press DPadDown;press DPadLeft;press DPadDown;press DPadRight;press DPadLeft;press DPadLeft;"
                + "press DPadDown;press A;press DPadDown;press A;"
                + "mouse 815 150;click;mouse 950 380;click;mouse 250 434;click;wait 2",
                screen =>
                {
                    // As the options and single puzzle screens make them.
                    slider = new Slider(screen, "Fonts/ToonFont36", new Vector2(0.5f, 0.2f), 350, 0, 100, 10, 100);
                    combo = new ComboBox(screen, new Vector2(0.5f, 0.5f), "Fonts/ToonFont24", "Buttons/BackComboBox",
                        Color.White, new List<string> { "Easy", "Medium", "Hard" });
                    combo.SelectedIndex = 0;
                    list = new ListBox(screen, new Vector2(0.15f, 0.6f), 300, 4, "Fonts/ToonFont18");
                    list.Items.AddRange(new[] { "Kenia", "Egypt", "Morocco", "Madagascar", "South Africa" });
                    // No handler on the list: a click selects all the same.
                    screen.Add(slider);
                    screen.Add(combo);
                    screen.Add(list);
                },
                screen => Record(values, slider.CurrentValue + "/" + combo.SelectedElement + "/" + list.SelectedItem));

            Assert.Equal(new[]
            {
                "100/Easy/", "90/Easy/", "90/Medium/", "90/Easy/", "90/Hard/", // pad: left on the slider, right/left on the combo
                "90/Hard/Egypt",                                                // pad: A opens the list, down, A picks
                "50/Hard/Egypt", "50/Easy/Egypt", "50/Easy/Kenia"               // mouse: half the bar, right arrow, first row
            }, values);
        }

        [Fact]
        public void AnEmptyListBoxSelectsNothingByPad()
        {
            List<int> selected = new List<int>();
            GuiGame.Play("wait 2;press DPadDown;press A;wait 2;press A;wait 2",
                screen =>
                {
                    // As the single puzzle screen makes its nation list, before a continent fills it.
                    ListBox list = new ListBox(screen, new Vector2(0.55f, 0.18f), 300, 4, "Fonts/ToonFont18");
                    list.ListElementSelectedEvent += (sender, args) => selected.Add(list.SelectedItemIndex);
                    screen.Add(list);
                });

            // A opens the list and A again closes it: with no rows there is none to pick.
            Assert.Empty(selected);
        }

        [Fact]
        public void ATextBoxTypesTheKeysTyped()
        {
            TextBox box = null;
            TextBox other = null;
            string output = GuiGame.Play("wait 2;press DPadDown;key H;key I;key D1;key Space;key Back;key Left;key X;key Enter;key Z;"
                + "press DPadDown;key A;key B;key Left;key Back;key C;wait 2;look",
                screen =>
                {
                    // As the join online game screen makes it, here with room for four letters, and a second one.
                    box = new TextBox(screen, "Fonts/ToonFont36", new Vector2(0.1f, 0.35f), new Vector2(0.8f, 0.1f), 4,
                        Color.LightGray, Color.Black);
                    other = new TextBox(screen, "Fonts/ToonFont36", new Vector2(0.1f, 0.5f), new Vector2(0.8f, 0.1f), 4,
                        Color.LightGray, Color.Black);
                    screen.Add(box);
                    screen.Add(other);
                });

            // Only the box with the pad's focus types. Backspace takes the space back, Left moves the cursor before
            // the 1, Enter is no letter in a one-line box, and Z finds the box full; in the second box Backspace
            // after Left takes the a and leaves the cursor where it was.
            Assert.Equal("hix1", box.Text);
            Assert.Equal("cb", other.Text);
            Assert.Contains("text \"hix1\"", GameRun.LastLook(output));
        }

        [Fact]
        public void ATimerResetStartsFromItsTotalTime()
        {
            TextTimer timer = null;
            bool ranOut = false;
            GuiGame.Play("wait 30;wait 2",
                screen =>
                {
                    timer = new TextTimer(screen, "Fonts/ToonFont36", 90, Color.White, new Vector2(0.5f, 0.1f));
                    timer.TimerReachedZeroEvent += (sender, args) => ranOut = true;
                    screen.Add(timer);
                },
                screen =>
                {
                    if (timer.TimeRemaining < 89.6f)
                        timer.Reset();
                });

            Assert.False(ranOut);
            Assert.True(timer.TimeRemaining > 89.5f);
        }

        [Fact]
        public void AMessageBoxReturnsYesNoOkAcceptOrCancel()
        {
            MessageBoxButtons[] shown = { MessageBoxButtons.YesNo, MessageBoxButtons.YesNo, MessageBoxButtons.Ok,
                MessageBoxButtons.AcceptCancel, MessageBoxButtons.AcceptCancel };
            List<MessageBoxExitMessage> answers = new List<MessageBoxExitMessage>();
            List<bool> screenEnabled = new List<bool>();
            MessageBox open = null;
            Button exit = null;
            GuiGame.Play("wait 2;press A;wait 2;press DPadLeft;press A;wait 2;press B;press A;wait 2;press B;wait 2;mouse 448 360;click;wait 2",
                screen =>
                {
                    exit = new Button(screen, Exit, new Vector2(0.5f, 0.85f));
                    screen.Add(exit);
                },
                screen =>
                {
                    Record(screenEnabled, exit.Enabled);
                    if (open == null && answers.Count < shown.Length)
                    {
                        // As the main menu asks before quitting.
                        open = new MessageBox(screen, new Rectangle(50, 100, 1180, 300), "Sure?", shown[answers.Count], false);
                        open.LoadResources();
                        open.ShowDialog();
                        screen.Add(open);
                        open.ExitMessageBoxEvent += (sender, args) =>
                        {
                            answers.Add(args.exitMessage);
                            screen.Remove(open);
                            open = null;
                        };
                    }
                });

            // A on the default No; left, then A on Yes; B does not close an Ok box, A does; B cancels; a click on Accept.
            Assert.Equal(new[] { MessageBoxExitMessage.No, MessageBoxExitMessage.Yes, MessageBoxExitMessage.Ok,
                MessageBoxExitMessage.Cancel, MessageBoxExitMessage.Accept }, answers);
            // The screen's own controls are disabled while a box is shown and enabled again after the last.
            Assert.Equal(new[] { true, false, true, false, true, false, true, false, true, false, true }, screenEnabled);
        }

        static void Record<T>(List<T> log, T value)
        {
            if (log.Count == 0 || !EqualityComparer<T>.Default.Equals(log[log.Count - 1], value))
                log.Add(value);
        }

        /// <summary>A screen the test fills with controls, as the menu screens fill themselves.</summary>
        class GuiScreen : Screen
        {
            public GuiScreen(Game game, InputManager input)
                : base(game.Content, game.GraphicsDevice, new SpriteBatch(game.GraphicsDevice), input, new Rectangle(0, 0, 1280, 720), "test")
            {
            }

            public void Add(IControl control)
            {
                AddControl(control);
            }

            public void Remove(IControl control)
            {
                RemoveControl(control);
            }

            public int FocusedIndex()
            {
                for (int i = 0; i < GetControlCount(); i++)
                    if (GetControl(i).Focus)
                        return i;
                return -1;
            }
        }

        /// <summary>
        /// A 1280x720 game showing one screen as the menu state does: each frame the input manager reads the pad,
        /// mouse and keys of the console commands, then the screen updates, then afterUpdate looks; each frame is drawn.
        /// </summary>
        class GuiGame : Game
        {
            readonly Action<GuiScreen> build;
            readonly Action<GuiScreen> afterUpdate;
            InputManager input;
            GuiScreen screen;

            GuiGame(Action<GuiScreen> build, Action<GuiScreen> afterUpdate)
            {
                this.build = build;
                this.afterUpdate = afterUpdate;
                GraphicsDeviceManager graphics = new GraphicsDeviceManager(this);
                graphics.PreferredBackBufferWidth = 1280;
                graphics.PreferredBackBufferHeight = 720;
                Content.RootDirectory = "Content";
            }

            /// <summary>Runs the commands (';' between them) and returns what the game printed.</summary>
            public static string Play(string commands, Action<GuiScreen> build, Action<GuiScreen> afterUpdate = null)
            {
                return GameRun.Run(null, null, () =>
                {
                    PuzzleDriver.CreateAudioAsTheProgramDoes();
                    Console.SetIn(GameRun.Commands(commands));
                    using (GuiGame game = new GuiGame(build, afterUpdate))
                    {
                        game.Run();
                    }
                });
            }

            protected override void LoadContent()
            {
                input = new InputManager(new Rectangle(0, 0, 1280, 720));
                screen = new GuiScreen(this, input);
                build(screen);
                screen.LoadResources();
                screen.Activate();
            }

            protected override void Update(GameTime gameTime)
            {
                float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
                input.Update(elapsed);
                screen.Update(elapsed);
                if (afterUpdate != null)
                    afterUpdate(screen);
            }

            protected override void Draw(GameTime gameTime)
            {
                screen.Render((float)gameTime.ElapsedGameTime.TotalSeconds);
            }
        }
    }
}
