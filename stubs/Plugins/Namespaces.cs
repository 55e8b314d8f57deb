namespace UTNotifications { }
