/* Stand-in for the native Pinpad.tpv driver, for running the project without a card terminal or
   its bank host. The setters keep their values between calls, as the driver does; PPSendTxn
   approves at once when user, password and command are set, and otherwise declines, saying what
   is missing. What only the card and the terminal decide comes from the one test card and
   terminal below. Every reply fits the buffers that RespuestaVenta hands in. */
#include <stdio.h>
#include <string.h>
#include <time.h>

#define CARD_TYPE "CREDITO"
#define CARD_BRAND "VISA"
#define ISSUING_BANK "BANCO DE PRUEBA"
#define BIN "411111"
#define PAN "************1111"
#define CARD_EXPIRE_DATE "12/29"
#define ENTRY_MODE "CHIP"
#define PIN_REQUESTED "1"
#define APP_PREF_NAME "VISA CREDITO"
#define APP_LABEL "VISA"
#define APP_ID "A0000000031010"
#define TVR "0000000000"
#define AFFILIATION "1234567"
#define DLL_VERSION "STUB 1.0"
#define SERIAL_PINPAD "STUB-000001"

/* The smallest buffer RespuestaVenta hands in holds 100 characters. */
#define SIZE 100

static char comm_conf[SIZE], user[SIZE], password[SIZE], command[SIZE], control_number[SIZE];
static char mode[SIZE], payw_reference[SIZE], group[SIZE], auth_code[SIZE];
static char customer_ref1[SIZE], customer_ref3[SIZE], customer_ref4[SIZE], customer_ref5[SIZE];
static float transaction_amount, cash_back_amount;
static char result[SIZE], code[SIZE], text[SIZE], txn_date[SIZE];
static unsigned approvals;

static void keep(char *value, const char *given)
{
	snprintf(value, SIZE, "%s", given ? given : "");
}

void PPSetCommPort(const char *port) { keep(comm_conf, port); }
void PPSetIPAddressPort(const char *ip, const char *port)
{
	snprintf(comm_conf, SIZE, "%s:%s", ip ? ip : "", port ? port : "");
}
void PPSetUser(const char *value) { keep(user, value); }
void PPSetPassword(const char *value) { keep(password, value); }
void PPSetCommand(const char *value) { keep(command, value); }
void PPSetControlNumber(const char *value) { keep(control_number, value); }
void PPSetTransactionAmount(float amount) { transaction_amount = amount; }
void PPSetCashBackAmount(float amount) { cash_back_amount = amount; }
void PPSetMode(const char *value) { keep(mode, value); }
void PPSetPaywReference(const char *value) { keep(payw_reference, value); }
void PPSetGroup(const char *value) { keep(group, value); }
void PPSetAuthCode(const char *value) { keep(auth_code, value); }
void PPSetCustomerRef1(const char *value) { keep(customer_ref1, value); }
void PPSetCustomerRef3(const char *value) { keep(customer_ref3, value); }
void PPSetCustomerRef4(const char *value) { keep(customer_ref4, value); }
void PPSetCustomerRef5(const char *value) { keep(customer_ref5, value); }

/* Answers at once; the timeout is not waited out. */
void PPSendTxn(int timeout)
{
	char missing[32] = "";
	time_t now = time(0);
	(void)timeout;
	strftime(txn_date, SIZE, "%d/%m/%Y %H:%M:%S", localtime(&now));
	if (!*user)
		strcat(missing, " usuario");
	if (!*password)
		strcat(missing, " password");
	if (!*command)
		strcat(missing, " comando");
	if (*missing) {
		keep(result, "R");
		keep(code, "01");
		snprintf(text, SIZE, "Rechazada, falta:%s", missing);
		return;
	}
	approvals++;
	keep(result, "A");
	keep(code, "00");
	keep(text, "Aprobada");
}

#define GETTER(name, value) void name(char *buffer) { strcpy(buffer, value); }

GETTER(PPVBGetCommConf, comm_conf)
GETTER(PPVBGetPaywResult, result)
GETTER(PPVBGetPaywCode, code)
GETTER(PPVBGetText, text)
GETTER(PPVBGetAuthResult, result)
GETTER(PPVBGetControlNumber, control_number)
GETTER(PPVBGetCustReqDate, txn_date)
GETTER(PPVBGetAuthReqDate, txn_date)
GETTER(PPVBGetCustRespDate, txn_date)
GETTER(PPVBGetAuthRespDate, txn_date)
GETTER(PPVBGetAffiliation, AFFILIATION)
GETTER(PPVBGetCardType, CARD_TYPE)
GETTER(PPVBGetCardBrand, CARD_BRAND)
GETTER(PPVBGetIssuingBank, ISSUING_BANK)
GETTER(PPVBGetBin, BIN)
GETTER(PPVBGetPan, PAN)
GETTER(PPVBGetCardExpireDate, CARD_EXPIRE_DATE)
GETTER(PPVBGetEntryMode, ENTRY_MODE)
GETTER(PPVBGetPINRequested, PIN_REQUESTED)
GETTER(PPVBGetAppPrefName, APP_PREF_NAME)
GETTER(PPVBGetAppLabel, APP_LABEL)
GETTER(PPVBGetAppID, APP_ID)
GETTER(PPVBGetTVR, TVR)
GETTER(PPVBGetDLLVersion, DLL_VERSION)
GETTER(PPVBGetSerialPinpad, SERIAL_PINPAD)

/* Unless the caller set them, the auth code and payw reference are numbered from the approvals. */
void PPVBGetAuthCode(char *buffer)
{
	if (*auth_code)
		strcpy(buffer, auth_code);
	else
		sprintf(buffer, "%06u", approvals % 1000000);
}

void PPVBGetPaywReference(char *buffer)
{
	if (*payw_reference)
		strcpy(buffer, payw_reference);
	else
		sprintf(buffer, "%09u", approvals % 1000000000);
}
