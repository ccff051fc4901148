/*
 * Re-raises its two tap handlers as MessageTapped and DeleteTapped, sending this view and its
 * current BindingContext to subscribers.
 */
using System;
using Microsoft.Maui.Controls;

namespace PelveTra.Views;

public partial class InboxMessageTemplate : ContentView
{
	public InboxMessageTemplate()
	{
		InitializeComponent();
	}

	public event EventHandler<TappedEventArgs> MessageTapped;

	private void OnMessageTapped(object sender, EventArgs e)
	{
		// BindingContext is read at tap time, so subscribers get the row's current item, which may
		// be null.
		MessageTapped?.Invoke(this, new TappedEventArgs(BindingContext));
	}

	public event EventHandler<TappedEventArgs> DeleteTapped;

	private void OnDeleteTapped(object sender, EventArgs e)
	{
		DeleteTapped?.Invoke(this, new TappedEventArgs(BindingContext));
	}
}
