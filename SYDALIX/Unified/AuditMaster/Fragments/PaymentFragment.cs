/*
 * Shows the payment step of an audit and sends a Braintree payment for it. Arguments from
 * newInstance pick the path: with a status it shows the passed amount and the pay buttons; without
 * one it loads the audit by id and shows that section's payment fields. Either pay button opens
 * the drop-in UI, whose result arrives in OnActivityResult and is posted through CallPayment.
 * IsPaymentSuccessful must be assigned before the view is created, because initView and the result
 * handlers invoke it directly.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Unified.AuditMaster;
using SYDALIX.UnifiedAudit.AuditListing;
using AlteRix;
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidX.Fragment.App;

namespace SYDALIX.Unified.AuditMaster.Fragments
{
    public class PaymentFragment : AndroidX.Fragment.App.Fragment
    {
        RecyclerView recyclerView;
        /// <summary>
        /// Only the PayPal button gets localised text in LoadString; the credit button keeps its
        /// layout text.
        /// </summary>
        TextView totalAmt, makePaymentTV, paypalPayBtn, payPalCeritBtn;
        TextView totalAmtTitle, paymentReceiptTV;
        TextView trsactionIdLablTV, trsactionISccesTV;
        /// <summary>
        /// Tags the drop-in launch so OnActivityResult can tell its result apart from other
        /// activity results.
        /// </summary>
        public static int REQUEST_CODE = 101;
        /// <summary>
        /// The success view and paymentView are always set to opposite visibilities, except at the
        /// end of a successful CallPaymentAPI.
        /// </summary>
        View transationSucess;
        View paymentView;
        /// <summary>
        /// Receives false when the view is set up or the user cancels, and true after a non-null
        /// payment response.
        /// </summary>
        public Action<bool> IsPaymentSuccessful;
        UnifiedAuditCreateResponse unifiedAuditCreateResponse;
        UniFiedAuditCreateViewModel uniFiedAuditCreateViewModel;
        UnifiedAuditSections auditDetailResponse;
        CShowProgress CShowProgress = CShowProgress.getInstance();

        /// <summary>
        /// The payment values are stored only when payment is not null. initView then uses the
        /// presence of "status" to choose its path, so a null payment or one with a null Status
        /// goes down the loading path. Amount is stored as text.
        /// </summary>
        public static PaymentFragment newInstance(string id, Payment payment, int position)
        {
            PaymentFragment fragment = new PaymentFragment();
            var bundle = new Bundle();
            bundle.PutString("id", id);
            bundle.PutInt("position", position);
            if (payment != null)
            {
                bundle.PutString("status", payment.Status);
                bundle.PutString("displayname", payment.DisplayName);
                bundle.PutString("amount", payment.Amount.ToString());
                bundle.PutString("amounttext", payment.AmountText);
                bundle.PutString("currencycode", payment.CurrencyCode);
                bundle.PutString("clientToken", payment.ClientToken);

            }
            fragment.Arguments = bundle;
            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.paymentfragmentview, container, false);

        }
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            totalAmt = view.FindViewById<TextView>(Resource.Id.totalamount);
            totalAmtTitle = view.FindViewById<TextView>(Resource.Id.totalamouttitle);
            makePaymentTV = view.FindViewById<TextView>(Resource.Id.makepayment);
            paypalPayBtn = view.FindViewById<TextView>(Resource.Id.paypalpaybtn);
            payPalCeritBtn = view.FindViewById<TextView>(Resource.Id.paypalcreditpaybtn);
            transationSucess = view.FindViewById(Resource.Id.transationsucessview);
            paymentView = view.FindViewById(Resource.Id.paymentview);
            paymentReceiptTV = view.FindViewById<TextView>(Resource.Id.paymenatReceiptTV);
            trsactionIdLablTV = view.FindViewById<TextView>(Resource.Id.trsactionIdLablTV);
            trsactionISccesTV = view.FindViewById<TextView>(Resource.Id.trsactionISccesTV);
            // InitRecycleView has to run before initView, because SetPaymentList attaches its
            // adapter to recyclerView.
            LoadString();
            initListner();
            InitRecycleView(view);
            initView();

        }

        private void LoadString()
        {
            makePaymentTV.Text = StringExtensionClass.Localised(DisplayStrings.PaymentSection.MakePayment);
            paypalPayBtn.Text = StringExtensionClass.Localised(DisplayStrings.PaymentSection.MakePayment);
            trsactionISccesTV.Text = StringExtensionClass.Localised(DisplayStrings.PaymentSection.TransactionSuceessful);
            trsactionIdLablTV.Text = StringExtensionClass.Localised(DisplayStrings.PaymentSection.TransactionID);
            paymentReceiptTV.Text = StringExtensionClass.Localised(DisplayStrings.PaymentSection.PaymenatReceiptMessage);
        }

        private void InitRecycleView(View view)
        {
            // Any failure while setting up the list is caught and ignored, so the list is left
            // without a layout manager.
            try
            {
                recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recycler_view);
                // Row sizes do not change the list's own size, so RecyclerView can skip
                // re-measuring the list.
                recyclerView.HasFixedSize = true;
                LinearLayoutManager layoutManager = new LinearLayoutManager(Context);
                recyclerView.SetLayoutManager(layoutManager);
            }
            catch (Exception)
            {

            }
        }

        private void initView()
        {
            IsPaymentSuccessful.Invoke(false);

            // When a status was passed, the amount label and title come straight from the
            // arguments and the payment form is shown.
            if (Arguments.GetString("status") != null)
            {
                transationSucess.Visibility = ViewStates.Gone;
                totalAmt.Text = Arguments.GetString("amounttext");
                totalAmtTitle.Text = Arguments.GetString("displayname");
                paymentView.Visibility = ViewStates.Visible;
            }
            else
            {
                // Loads the stored audit for this id and takes the section at the passed index, so
                // the index must be within Sections.
                uniFiedAuditCreateViewModel = new UniFiedAuditCreateViewModel(Arguments.GetString("id"));
                unifiedAuditCreateResponse = uniFiedAuditCreateViewModel.GetObjectFromRealm(Arguments.GetString("id"));
                auditDetailResponse = unifiedAuditCreateResponse.AuditModel.Sections[Arguments.GetInt("position")];
                Payment payment = auditDetailResponse.Payment;

                SetPaymentList(payment);
            }
        }

        /// <summary>
        /// A non-null payment is shown as already done: its fields fill the list and the success
        /// view replaces the payment form. A null payment brings the payment form back.
        /// </summary>
        private void SetPaymentList(Payment payment)
        {
            if (payment != null)
            {
                List<Field> fieldList = payment.Fields.ToList<Field>();
                totalAmt.Text = payment.AmountText;
                totalAmtTitle.Text = payment.DisplayName;

                ListAdapter<Field, PaymentFeildViewHolder> paymentAdapter =
                    new ListAdapter<Field, PaymentFeildViewHolder>(fieldList, (item, holder) =>
                    {
                        holder.SetData(item);
                    }, Resource.Layout.paymentfeilditemview, SelectedItem);

                recyclerView.SetAdapter(paymentAdapter);
                transationSucess.Visibility = ViewStates.Visible;
                paymentView.Visibility = ViewStates.Gone;
            }
            else
            {
                transationSucess.Visibility = ViewStates.Gone;
                paymentView.Visibility = ViewStates.Visible;
            }

        }
        /// <summary>
        /// Passed to the adapter as the row tap handler; tapping a field row does nothing.
        /// </summary>
        private void SelectedItem(Field arg1, ListAdapterClickEventArgs arg2)
        {

        }

        public void initListner()
        {
            paypalPayBtn.Click += (object c, EventArgs d) =>
            {
                startPaymentActivity(false);
            };
            payPalCeritBtn.Click += (object c, EventArgs d) =>
            {
                startPaymentActivity(true);
            };
        }


        /// <summary>
        /// Both buttons open the same drop-in screen, built from the client token that newInstance
        /// stored.
        /// </summary>
        private void startPaymentActivity(bool isCredit)
        {
            StartActivityForResult(new Com.Braintreepayments.Api.Dropin.DropInRequest().ClientToken(Arguments.GetString("clientToken")).GetIntent(Context), REQUEST_CODE);
        }

        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Together these tests reduce to a matching request code with a Canceled result. Any
            // other non-Ok result for this request matches neither branch and is ignored.
            if (requestCode == REQUEST_CODE && resultCode != (int)Result.Ok && resultCode == (int)Result.Canceled)
            {
                IsPaymentSuccessful.Invoke(false);
                CommonFunctionality.alertDialogShow(Context, StringExtensionClass.Localised(DisplayStrings.Common.Cancel), "", null, isCancelable: true);
            }
            else if (requestCode == REQUEST_CODE && resultCode == (int)Result.Ok)
            {
                // Takes the payment method nonce from the DropInResult extra. PayerId is only
                // present when the nonce is a PayPal account nonce; for other methods null is
                // passed.
                var nonce = ((Com.Braintreepayments.Api.Dropin.DropInResult)data.GetParcelableExtra(Com.Braintreepayments.Api.Dropin.DropInResult.ExtraDropInResult)).PaymentMethodNonce;
                CallPaymentAPI(nonce.Nonce, (nonce as Com.Braintreepayments.Api.Models.PayPalAccountNonce)?.PayerId);
            }
        }

        private void CallPaymentAPI(string nonceId, string payerId)
        {
            // The progress indicator shown here is hidden on both the success and the failure
            // branch of the callback.
            CShowProgress.showProgress(Context);
            // Creates a new view model for this audit id on every call instead of reusing the one
            // from initView.
            uniFiedAuditCreateViewModel = new UniFiedAuditCreateViewModel(Arguments.GetString("id"));
            uniFiedAuditCreateViewModel.CallPayment(nonceId, payerId, (UnifiedAuditSaveResponse response) =>
            {
                if (response != null)
                {
                    paymentView.Visibility = ViewStates.Gone;
                    // If response.Payment is null, SetPaymentList brings the payment form back.
                    // The next line still shows the success view, so both can be visible.
                    SetPaymentList(response.Payment);
                    transationSucess.Visibility = ViewStates.Visible;
                    CShowProgress.hideProgress();
                    IsPaymentSuccessful.Invoke(true);
                }
                else
                {
                    // A null response counts as failure: the error dialog appears, the payment
                    // form stays, and IsPaymentSuccessful is not invoked.
                    CShowProgress.hideProgress();
                    CommonFunctionality.alertDialogShow(Context, StringExtensionClass.Localised(DisplayStrings.Common.Error), StringExtensionClass.Localised(DisplayStrings.Common.SomthingWrong), null, isCancelable: true);
                }

            });
        }

        public void OnError(Java.Lang.Exception p0)
        {
        }
    }
}
