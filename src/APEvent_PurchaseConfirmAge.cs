using System;

public class APEvent_PurchaseConfirmAge : APEvent_PurchaseBase
{
	/// <summary>
	/// The birthday's OK button. A wrong or future date shows the page's warning (CheckBirthday);
	/// else the birthday and its age bracket are saved, and the agreement dialog's action goes on
	/// to the payment.
	/// </summary>
	protected virtual void Event_Select_Ok()
	{
		DateTime birthday;
		if (!SystemBase<AgeInputController>.Instance.CheckBirthday(out birthday))
		{
			return;
		}
		SaveGame save = LocationDefault<BackGroundFrame>.getSaveInstance();
		Savedata_OtherSettings other = save.Read<Savedata_OtherSettings>();
		other.birthday = birthday;
		other.age = AgeInputController.GetAge();
		save.Store(other);

		SystemBase<AgeAgreementController>.Instance.SetActive(true, () =>
		{
			SystemBase<AgeAgreementController>.Instance.SetActive(false, null);
			LocationEntityBase<Purchase>.getInstance().StartAgePayment();
		});
	}
}
