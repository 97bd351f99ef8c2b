#!/bin/bash
# The STP page by curl, on a client's (8181) and an admin's (8182) copy with fresh databases.
cd "$(dirname "$0")/.."
T=$(mktemp -d) pass=0 fail=0
trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf $T' EXIT
for p in 8181 8182; do
    mkdir $T/$p; git ls-files -co --exclude-standard -z | xargs -0 cp --parents -t $T/$p; rm -f $T/$p/App_Data/MF.db
    [ $p = 8182 ] && sed -i 's/"false"/"true"/; s/"C001"/"ADMIN"/' $T/$p/Web.config
    PORT=$p FCGI=$((p + 1000)) $T/$p/start.sh > $T/$p.log 2>&1 &
done
# check: a name, patterns that the page holds, !patterns that it doesn't
check() {
    for p in "${@:2}"; do
        grep -q -- "${p#!}" ${F:-$T/page}; r=$?; [ "$p" = "${p#!}" ] || r=$((1 - r))
        if [ $r = 0 ]; then pass=$((pass + 1)); else fail=$((fail + 1)); echo "FAIL: $1: $p"; fi
    done
}
sql() { sqlite3 $T/8181/App_Data/MF.db "$2" > $T/db; F=$T/db check "$1" "$3"; }
c() { curl -s -m 60 -b $T/jar$P -c $T/jar$P -o $T/page "$@" "$U"; }
get() { P=$1 U=http://127.0.0.1:$1/MF/$2; c; }
# post: the form of the page as a browser sends it, with name=value arguments
post() {
    perl -0777 -ne 'BEGIN { %o = map { split /=/, $_, 2 } @ARGV; @ARGV = () }
        while (/<input([^>]*)>|<select([^>]*)>(.*?)<\/select>/gs) {
            my ($a, $o) = ($1 // $2, $3 // $1);
            next if $a =~ /disabled|"submit"/ || $a =~ /radio|checkbox/ && $a !~ /checked/ || $o !~ /value="/;
            $o =~ /selected="selected" value="([^"]*)"/ or $o =~ /value="([^"]*)"/; my $v = $1; $a =~ /name="([^"]*)"/;
            push @f, [$1, exists $o{$1} ? delete $o{$1} : $v]; }
        print join "&", map { join "=", map { s/([^\w.-])/sprintf "%%%02X", ord $1/ger } @$_ } @f, map { [$_, $o{$_}] } keys %o' "$@" < $T/page > $T/form
    c --data-binary @$T/form
}
C='ctl00$cph$' R='ctl00$cph$SysOEGridUC$gvSystematic$ctl02$' W="SchemeCode=101&AMCCode=A1&EC=1"
for p in 8181 8182; do for i in $(seq 120); do curl -sf -o /dev/null http://127.0.0.1:$p/MF/frmUnitHoldings.aspx && break; sleep 1; done; done

get 8181 "frmSTPTransaction.aspx?$W&ClientId=C001&GroupId=G1&FolioNo=F1"
check "from a holding" 'Alpha Liquid Fund' '<td>Weekly</td><td>500</td><td>12</td>' 'value="102"' '!Alpha Gold' 'Units 250.5'
get 8181 "frmSTPTransaction.aspx?SchemeCode=201&AMCCode=B1&EC=2"; check "market watch, exchange 2" 'value="F4"'
get 8181 "frmSTPTransaction.aspx?$W"
check "market watch" 'value="F2"' '!"F9"' '!"F3"'
post ${C}btnSubmit=Submit
check "submit, nothing chosen" 'target scheme' 'Select a frequency'
post ${C}btnSubmit=Submit ${C}ddlSchemeName=102 ${C}rblSTPOptions=G rdoFrequency=0 ${R}txtAmount=999 ${R}txtNoOfInstallment=5
check "submit, under the minimums" 'at least 1000' 'at least 6' '!disabled'
post ${C}btnSubmit=Submit ${R}txtAmount=1000 ${R}txtNoOfInstallment=6 ${R}txtStartingDate=10
check "submit, locked" 'value="0" checked="checked" disabled' 'divConfirm"[^>]*display:block'
sql "submit, nothing saved" "SELECT count(*) FROM Orders" '^4$'
post ${C}btnCancel=Cancel
check "cancel" '!disabled' 'divSubmit"[^>]*display:block'
post ${C}btnSubmit=Submit; post ${C}btnConfirm=Confirm
check "confirm" 'Your STP order is placed'
sql "confirm, both legs" "SELECT o.Amount, i.SchemeCode, i.TransactionType FROM Orders o JOIN Orders i ON i.TransactionSeqNo = o.InTransactionSeqNo" '^1000.0|102|TI$'
get 8181 "frmSTPTransaction.aspx?TransactionMode=2&TransactionNo=1"
check "modify order" 'selected="selected" value="F2"' 'selected="selected" value="102"' 'value="0" checked' 'value="1500.00"'
post ${C}btnSubmit=Submit ${R}txtAmount=2500; cp $T/page $T/confirm; post ${C}btnConfirm=Confirm
check "modify order, saved" 'Your order is modified'
sql "modify order, both legs" "SELECT group_concat(Amount || SchemeCode) FROM Orders WHERE TransactionSeqNo IN (1, 2)" '2500.0101,2500.0102'
cp $T/confirm $T/page; post ${C}btnConfirm=Confirm
check "modify order, stale" 'changed since'
get 8181 "frmSTPTransaction.aspx?TransactionMode=3&TransactionNo=3"
check "modify STP, filled in" 'value="600.00"' 'value="1" checked'
post ${C}btnSubmit=Submit; post ${C}btnConfirm=Confirm
check "modify STP, placed" 'Your STP order is placed'
sql "modify STP, a new order" "SELECT count(*) FROM Orders" '^8$'
post ${C}btnBack=Back
check "back" 'SchemeCode=201&amp;AMCCode=B1&amp;EC=2&amp;ClientId=C001&amp;GroupId=G1&amp;FolioNo=F4'
get 8181 frmSTPTransaction.aspx; check "no parameters" 'Invalid request'
get 8181 "frmSTPTransaction.aspx?TransactionMode=2&TransactionNo=99"; check "unknown order" 'Scheme not found'
get 8182 "frmSTPTransaction.aspx?$W"; check "admin, no client yet" '!value="F'
post ${C}btnSubmit=Submit; check "admin, no client" 'Enter the client id'
post 'ctl00$txtClientId=C002' 'ctl00$ddlGroupId=G2' 'ctl00$btnGo=Go'; check "admin, client chosen" 'value="F3"'
get 8182 "frmSTPTransaction.aspx?SchemeCode=201&AMCCode=B1&EC=2"
post 'ctl00$txtClientId=C002' 'ctl00$ddlGroupId=G2' 'ctl00$btnGo=Go'; post ${C}btnSubmit=Submit; check "admin, no folio" 'Select a folio'
echo "$pass passed, $fail failed"
[ $fail = 0 ]
