/*
 * Checks small Lobby parts (modal, date picker, dropdown sample, exit) and that the screen scaler
 * outlives a scene change.
 */
using UnityEngine;

namespace Game.Tests
{
    public class SmallPartsTests
    {
        [Fact]
        public void ModalDatePickerDropdownSampleAndExit()
        {
            using var world = new World("Lobby");
            // The second name is the object the modal method shows or hides.
            world.Do("click Modal.OpenModel WithdrawalAPI.HideModal");
            Assert.True(world.Shown("WithdrawalAPI.HideModal"));
            world.Do("click Modal.CloseModel WithdrawalAPI.HideModal");
            Assert.False(world.Shown("WithdrawalAPI.HideModal"));

            // Choices are zero-based indexes: day 4 is 5, month 2 is March, year 74 is 2024.
            world.Do("choose DatePicker.dayDropdown 4", "choose DatePicker.monthDropdown 2", "choose DatePicker.yearDropdown 74");
            Assert.Equal("5 Mar 2024", world.Host.Find("DatePicker").GetComponent<DatePicker>().GetSelectedDate());

            // Clicking with no selection made yields the error text.
            world.Do("click DropdownSample.OnButtonClick");
            Assert.Equal("Error: Please make a selection", world.Text("DropdownSample.text"));
            world.Do("choose DropdownSample.dropdownWithPlaceholder 2", "click DropdownSample.OnButtonClick");
            Assert.Equal("Selected values:\n0 - 2", world.Text("DropdownSample.text"));

            world.Do("click ExitApp.ExitGame");
            // Exit only records a quit request on Engine, which World resets for each test.
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void ScreenScallingIsKeptAcrossScenes()
        {
            using var world = new World();
            Assert.True(world.Printed("Screen.SetResolution 1600x700"));
            var scaler = Object.FindObjectOfType<ScreenScalling>();
            world.Host.Load("Lobby");
            // A destroyed Unity object tests false, so this passing means the scaler survived
            // loading Lobby.
            Assert.True(scaler);
        }
    }
}
