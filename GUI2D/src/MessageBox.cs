/*
 * A modal dialog that shows a message label over a full-window background with one or two image
 * buttons, and reports which answer closed it. ShowDialog disables the owning screen and activates
 * the box. Pressing a button, or releasing B for the two-button types, records an exit message,
 * and EndDialog then re-enables the screen, deactivates the box and raises ExitMessageBoxEvent.
 * The constructors load the background and create the label at once, while LoadResources builds
 * the buttons, so it must run before ShowDialog. Gamepad left and right move focus between the
 * buttons with wrap.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GUI2D
{
    public class MessageBoxExitArgs : EventArgs
    {
        public MessageBoxExitMessage exitMessage;
    }

    public class MessageBox : BasicControl
    {
        #region Properties
        public string Text 
        { 
            get { return text; } 
        }

        public Rectangle MessageBoxRect 
        { 
            get { return messageBoxRect; } 
        }

        public MessageBoxButtons ButtonType 
        { 
            get { return buttonType; } 
        }
        
        public MessageBoxExitMessage ExitMessage 
        { 
            get { return exitMesage; } 
        }

        /// <summary>
        /// Protected accessors let subclasses read and reset the hold timer and read the 0.5-second
        /// repeat time.
        /// </summary>
        protected float TimePressingGamePadButton
        {
            get { return timePressingGamePadButton; }
            set { timePressingGamePadButton = value; }
        }

        protected float TimePressingUpOrDownButtonToRepeat
        {
            get { return timePressingGamePadButtonToRepeat; }
        }
        #endregion

        #region Attributes
        /// <summary>
        /// Hold time passed with timePressingGamePadButton to XboxControllerHelper for left/right
        /// repeat.
        /// </summary>
        private const float timePressingGamePadButtonToRepeat = 0.5f;

        private string text;
        private Rectangle messageBoxRect = new Rectangle();
        private MessageBoxButtons buttonType;
        /// <summary>
        /// Stays Invalid until a button or a B release closes the dialog, so ExitMessage read
        /// earlier returns Invalid.
        /// </summary>
        private MessageBoxExitMessage exitMesage = MessageBoxExitMessage.Invalid;

        /// <summary>
        /// Selects the es or en folder for every button image in LoadResources; the message text is
        /// passed in already translated by the caller.
        /// </summary>
        private bool inSpanish;

        private Texture2D messageBoxBackground;

        private Button[] buttons;
        private TextLabel label;

        // Repetition when pressing down/UP a GamePad button
        private float timePressingGamePadButton;
        #endregion

        #region Constructors Destructor
        /// <summary>
        /// The four constructors differ only in the label's font, color and position. Each sizes
        /// the buttons array from buttonsType (one slot for Ok, two for YesNo and AcceptCancel) and
        /// leaves the slots empty for LoadResources. This one uses font ToonFont36, black text and
        /// position (0.5, 0.2).
        /// </summary>
        public MessageBox(Screen owner, Rectangle rect, string message, MessageBoxButtons buttonsType, bool inSpanish)
                        : base(owner)
        {
            this.inSpanish = inSpanish;

            this.text = message;
            this.messageBoxRect = rect;
            this.buttonType = buttonsType;

            switch (buttonsType)
            {
                case MessageBoxButtons.Ok:
                    buttons = new Button[1];
                    break;

                case MessageBoxButtons.YesNo:
                    buttons = new Button[2];
                    break;

                case MessageBoxButtons.AcceptCancel:
                    buttons = new Button[2];
                    break;
            }

            // The label is centered on its position through GUILocation.Center, and its own
            // resources load later in LoadResources.
            label = new TextLabel(screen, "Fonts/ToonFont36", message, Color.Black, new Vector2(0.5f, 0.2f));
            label.Location = GUILocation.Center;

            // Loaded here rather than in LoadResources, so the screen's ContentManager must be
            // ready when the box is constructed.
            messageBoxBackground = screen.ContentManager.Load<Texture2D>("Window/MessageBoxBackground");
        }

        public MessageBox(Screen owner, Rectangle rect, string message, MessageBoxButtons buttonsType, string fontName, bool inSpanish)
                            : base(owner)
        {
            this.inSpanish = inSpanish;

            this.text = message;
            this.messageBoxRect = rect;
            this.buttonType = buttonsType;

            switch (buttonsType)
            {
                case MessageBoxButtons.Ok:
                    buttons = new Button[1];
                    break;

                case MessageBoxButtons.YesNo:
                    buttons = new Button[2];
                    break;

                case MessageBoxButtons.AcceptCancel:
                    buttons = new Button[2];
                    break;
            }

            label = new TextLabel(screen, fontName, message, Color.Black, new Vector2(0.5f, 0.2f));
            label.Location = GUILocation.Center;

            messageBoxBackground = screen.ContentManager.Load<Texture2D>("Window/MessageBoxBackground");
        }

        public MessageBox(Screen owner, Rectangle rect, string message, MessageBoxButtons buttonsType, string fontName, Color fontColor, bool inSpanish)
            : base(owner)
        {
            this.inSpanish = inSpanish;

            this.text = message;
            this.messageBoxRect = rect;
            this.buttonType = buttonsType;

            switch (buttonsType)
            {
                case MessageBoxButtons.Ok:
                    buttons = new Button[1];
                    break;

                case MessageBoxButtons.YesNo:
                    buttons = new Button[2];
                    break;

                case MessageBoxButtons.AcceptCancel:
                    buttons = new Button[2];
                    break;
            }

            label = new TextLabel(screen, fontName, message, fontColor, new Vector2(0.5f, 0.2f));
            label.Location = GUILocation.Center;

            messageBoxBackground = screen.ContentManager.Load<Texture2D>("Window/MessageBoxBackground");
        }

        /// <summary>
        /// messageCenterPos replaces the default (0.5, 0.2) label position used by the other
        /// constructors.
        /// </summary>
        public MessageBox(Screen owner, Rectangle rect, string message, MessageBoxButtons buttonsType, string fontName,
                            Color fontColor, Vector2 messageCenterPos, bool inSpanish)
                            : base(owner)
        {
            this.inSpanish = inSpanish;

            this.text = message;
            this.messageBoxRect = rect;
            this.buttonType = buttonsType;

            switch (buttonsType)
            {
                case MessageBoxButtons.Ok:
                    buttons = new Button[1];
                    break;

                case MessageBoxButtons.YesNo:
                    buttons = new Button[2];
                    break;

                case MessageBoxButtons.AcceptCancel:
                    buttons = new Button[2];
                    break;
            }

            label = new TextLabel(screen, fontName, message, fontColor, messageCenterPos);
            label.Location = GUILocation.Center;

            messageBoxBackground = screen.ContentManager.Load<Texture2D>("Window/MessageBoxBackground");
        }
        #endregion

        #region Events
        public event OnExitMessageBox ExitMessageBoxEvent;
        #endregion

        #region Methods
        /// <summary>
        /// Call LoadResources first: Activate iterates the buttons array, whose entries are created
        /// there.
        /// </summary>
        public void ShowDialog()
        {
            screen.Enable(false);
            Activate();
        }

        /// <summary>
        /// The screen is re-enabled and the box deactivated before the event is raised, so handlers
        /// run with the box's gamepad handlers already removed.
        /// </summary>
        protected void EndDialog()
        {
            screen.Enable(true);

            Deactivate();

            MessageBoxExitArgs margs = new MessageBoxExitArgs();
            margs.exitMessage = exitMesage;

            if (ExitMessageBoxEvent != null)
                ExitMessageBoxEvent(this, margs);
        }
        #endregion

        #region Overriden Methods

#region Resource Loading/Unloading
        /// <summary>
        /// Each button gets three images, normal, focused and pressed, from the language folder, is
        /// centered on its position and has its press handler attached here. Two-button layouts put
        /// the affirmative button at x 0.35 and the negative one at 0.65, while Ok sits at (0.5,
        /// 0.5). Running this again replaces the buttons with new ones.
        /// </summary>
        public override void LoadResources()
        {
            // Depending on the button type, create and load the corresponding buttons
            switch (buttonType)
            {
                case MessageBoxButtons.Ok:
                    string[] okBtnImagesPaths = { (inSpanish ? "Buttons/es/Ok_Normal" : "Buttons/en/Ok_Normal"),
                                                (inSpanish ? "Buttons/es/Ok_Focused" : "Buttons/en/Ok_Focused"),
                                                (inSpanish ? "Buttons/es/Ok_Pressed" : "Buttons/en/Ok_Pressed")};

                    buttons[0] = new Button(screen, okBtnImagesPaths, new Vector2(0.5f, 0.5f));
                    buttons[0].Location = GUILocation.Center;
                    buttons[0].ButtonPressedEvent += OnOkButton;
                    buttons[0].LoadResources();
                    break;

                case MessageBoxButtons.YesNo:
                    string[] yesBtnImagesPaths = { (inSpanish ? "Buttons/es/Yes_Normal" : "Buttons/en/Yes_Normal"),
                                                      (inSpanish ? "Buttons/es/Yes_Focused" : "Buttons/en/Yes_Focused"),
                                                      (inSpanish ? "Buttons/es/Yes_Pressed" : "Buttons/en/Yes_Pressed") };
                    buttons[0] = new Button(screen, yesBtnImagesPaths, new Vector2(0.35f, 0.5f));
                    buttons[0].Location = GUILocation.Center;
                    buttons[0].ButtonPressedEvent += OnYesButton;
                    buttons[0].LoadResources();

                    string[] noBtnImagesPaths = { (inSpanish ? "Buttons/es/No_Normal" : "Buttons/en/No_Normal"),
                                                      (inSpanish ? "Buttons/es/No_Focused" : "Buttons/en/No_Focused"),
                                                      (inSpanish ? "Buttons/es/No_Pressed" : "Buttons/en/No_Pressed") };
                    buttons[1] = new Button(screen, noBtnImagesPaths, new Vector2(0.65f, 0.5f));
                    buttons[1].Location = GUILocation.Center;
                    buttons[1].ButtonPressedEvent += OnNoButton;
                    buttons[1].LoadResources();
                    break;

                case MessageBoxButtons.AcceptCancel:
                    string[] acceptBtnImagesPaths = { (inSpanish ? "Buttons/es/Accept_Normal" : "Buttons/en/Accept_Normal"),
                                                      (inSpanish ? "Buttons/es/Accept_Focused" : "Buttons/en/Accept_Focused"),
                                                      (inSpanish ? "Buttons/es/Accept_Pressed" : "Buttons/en/Accept_Pressed") };
                    buttons[0] = new Button(screen, acceptBtnImagesPaths, new Vector2(0.35f, 0.5f));
                    buttons[0].Location = GUILocation.Center;
                    buttons[0].ButtonPressedEvent += OnAcceptButton;
                    buttons[0].LoadResources();

                    string[] cancelBtnImagesPaths = { (inSpanish ? "Buttons/es/Cancel_Normal" : "Buttons/en/Cancel_Normal"),
                                                      (inSpanish ? "Buttons/es/Cancel_Focused" : "Buttons/en/Cancel_Focused"),
                                                      (inSpanish ? "Buttons/es/Cancel_Pressed" : "Buttons/en/Cancel_Pressed") };
                    buttons[1] = new Button(screen, cancelBtnImagesPaths, new Vector2(0.65f, 0.5f));
                    buttons[1].Location = GUILocation.Center;
                    buttons[1].ButtonPressedEvent += OnCancelButton;
                    buttons[1].LoadResources();
                    break;
            }

            this.label.LoadResources();
        }
#endregion

#region LifeCycle
        /// <summary>
        /// Calling it again without Deactivate would attach the gamepad handlers twice, and each
        /// gamepad update would then move focus twice.
        /// </summary>
        public override void Activate()
        {
            label.Activate();

            foreach (Button btn in buttons)
            {
                btn.Activate();
            }

            // Two buttons causes that the "No" option gains focus by default
            if (buttons.Length > 1)
                buttons[1].GainFocus();
            else
                buttons[0].GainFocus();

            RegisterCallbacks();
            active = true;
        }

        /// <summary>
        /// Clears active before removing handlers and deactivating the children, the reverse of
        /// Activate.
        /// </summary>
        public override void Deactivate()
        {
            this.active = false;
            UnregisterCallbacks();
            label.Deactivate();

            foreach (Button btn in buttons)
            {
                btn.Deactivate();
            }
        }
#endregion

        /// <summary>
        /// The background is stretched over the screen's whole WindowRect; the label and then the
        /// buttons are drawn after it so they appear on top.
        /// </summary>
        public override void Render(float elapsedInSecs)
        {
            // Draw the background image
            screen.SpriteBatch.Draw(messageBoxBackground, screen.WindowRect, Color.White);

            // Draw the message
            label.Render(elapsedInSecs);

            // Draw each Button
            foreach (Button btn in buttons)
            {
                btn.Render(elapsedInSecs);
            }
        }

        /// <summary>
        /// Only the children are updated here; gamepad input arrives through the InputManager
        /// events attached in RegisterCallbacks.
        /// </summary>
        public override void Update(float elapsedInSecs)
        {
            // Update the message
            label.Update(elapsedInSecs);

            // Update each Button
            foreach (Button btn in buttons)
            {
                btn.Update(elapsedInSecs);
            }
        }
        #region Control
        /// <summary>
        /// Focus is kept on the inner buttons, so the box itself ignores focus changes.
        /// </summary>
        public override void GainFocus()
        {
        }

        public override void LoseFocus()
        {
        }
#endregion

#region Input
        /// <summary>
        /// Only gamepad events are handled here; the buttons' press events were attached in
        /// LoadResources.
        /// </summary>
        public override void RegisterCallbacks()
        {
            screen.InputManager.GamePadUpdateEvent += OnGamePadUpdate;
            screen.InputManager.BGamePadButtonReleasedEvent += OnBGamePadButtonReleased;
        }

        public override void UnregisterCallbacks()
        {
            screen.InputManager.GamePadUpdateEvent -= OnGamePadUpdate;
            screen.InputManager.BGamePadButtonReleasedEvent -= OnBGamePadButtonReleased;
        }
#endregion

#region GamePad Management
        public override bool IterateOverItWithTheGamePad
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Tells the screen that all the inputs are absorbed by this component
        /// </summary>
        public override bool IsAbsorbingGamePadInputs
        {
            get
            {
                return true;
            }
        }
        #endregion
        #endregion

        #region Callbacks
        /// <summary>
        /// Each button callback stores its answer before EndDialog, so the event arguments carry
        /// it.
        /// </summary>
        public void OnOkButton(object sender, EventArgs args)
        {
            this.exitMesage = MessageBoxExitMessage.Ok;
            EndDialog();
        }

        public void OnYesButton(object sender, EventArgs args)
        {
            this.exitMesage = MessageBoxExitMessage.Yes;
            EndDialog();
        }

        public void OnNoButton(object sender, EventArgs args)
        {
            this.exitMesage = MessageBoxExitMessage.No;
            EndDialog();
        }

        public void OnAcceptButton(object sender, EventArgs args)
        {
            this.exitMesage = MessageBoxExitMessage.Accept;
            EndDialog();
        }

        public void OnCancelButton(object sender, EventArgs args)
        {
            this.exitMesage = MessageBoxExitMessage.Cancel;
            EndDialog();
        }

        /// <summary>
        /// Moves the selection among Yes/No or Accept/Cancel
        /// </summary>
        public void OnGamePadUpdate(object sender, GamePadEventArgs args)
        {
            // Navigate among the buttons
            int command;

            // The hold timer field is passed by ref so the repeat timing carries across updates.
            XboxControllerHelper.CheckGamePadLeftAndRight(args, timePressingGamePadButtonToRepeat, out command, ref timePressingGamePadButton);

            // Move the menu according to the resulting movement
            if (command != 0)
            {
                // Loop over buttons looking for the one with focus
                int indexFocus = -1;

                // Stops at the first focused button; any other focused button is cleared below.
                for (int i = 0; i < buttons.Length && indexFocus == -1; ++i)
                {
                    if (buttons[i].Focus == true)
                    {
                        indexFocus = i;
                    }
                }

                // If there is no button with focus, give focus to the first one
                int nextIndexFocus;

                if (indexFocus < 0)
                {
                    nextIndexFocus = 0;
                }
                else
                {
                    // Forward wraps by modulo and backward wraps by hand: with two buttons and
                    // focus at 1, command > 0 gives (1 + 1) % 2 = 0, and with focus at 0, command
                    // < 0 gives 1. For Ok the single index maps to itself, so nothing is cleared.
                    if (command > 0) nextIndexFocus = (indexFocus + 1) % buttons.Length;
                    else nextIndexFocus = (indexFocus == 0) ? buttons.Length - 1 : indexFocus - 1;
                }

                // If the button with Focus must change
                if (nextIndexFocus != -1 && nextIndexFocus != indexFocus)
                {
                    // Lose the focus on the previously focused button
                    for (int i = 0; i < buttons.Length; ++i)
                    {
                        // Every focused button is cleared, not only the one found, so after the
                        // next step only the new button holds focus.
                        if (buttons[i].Focus == true)
                        {
                            buttons[i].LoseFocus();
                        }
                    }
                }

                // Grant focus on the next button to be focused
                buttons[nextIndexFocus].GainFocus();
            }
        }

        /// <summary>
        /// B acts as the negative answer for the two-button types; an Ok box ignores it and closes
        /// only through its button.
        /// </summary>
        public void OnBGamePadButtonReleased(object sender, GamePadEventArgs args)
        {
            switch (buttonType)
            {
                case MessageBoxButtons.AcceptCancel:
                    this.exitMesage = MessageBoxExitMessage.Cancel;
                    this.EndDialog();
                    break;

                case MessageBoxButtons.YesNo:
                    this.exitMesage = MessageBoxExitMessage.No;
                    this.EndDialog();
                    break;

                case MessageBoxButtons.Ok:
                    break;

                default:
                    break;
            }
        }
        #endregion
    }
}
